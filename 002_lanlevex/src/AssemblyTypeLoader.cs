/*
 * Finds a referenced assembly by name prefix and works with it through reflection. Types are
 * resolved from a root namespace plus a dotted path, and then instances are built, and members are
 * invoked or read by name. The assembly chosen in the constructor is used by every later lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public sealed class AssemblyTypeLoader
{
    private string namespacePrefix;
    private Assembly assembly;

    public AssemblyTypeLoader(string assemblyNamePrefix, string rootNamespace)
    {
        this.namespacePrefix = rootNamespace;
        this.assembly = null;
        // Only assemblies referenced by the running one are searched. The first whose full name
        // starts with the prefix is loaded; if none match, assembly stays null.
        List<AssemblyName> referencedAssemblies = Assembly.GetExecutingAssembly().GetReferencedAssemblies().ToList<AssemblyName>();
        for (int row = 0; row < referencedAssemblies.Count; row++)
        {
            AssemblyName assemblyName = referencedAssemblies[row];
            if (assemblyName.FullName.StartsWith(assemblyNamePrefix))
            {
                this.assembly = Assembly.Load(assemblyName);
                return;
            }
        }
    }

    public AssemblyTypeLoader(string assemblyNamePrefix) : 
        this(assemblyNamePrefix, assemblyNamePrefix)
    {
    }

    public Type FindType(string typeName)
    {
        Type type = null;
        // The first segment is a top-level type under the root namespace, joined by a separator
        // from StringTable. Later segments walk nested types, so "Outer.Inner" finds Inner inside
        // Outer.
        string[] parts = typeName.Split(new char[]
        {
            '.'
        });
        if (parts.Length != 0)
        {
            type = this.assembly.GetType(this.namespacePrefix + StringTable.Get(-1412728690) + parts[0]);
        }
        for (int row = 1; row < parts.Length; row++)
        {
            // Public is not among the flags, so only non-public nested types match.
            type = type.GetNestedType(parts[row], BindingFlags.NonPublic);
        }
        return type;
    }

    public object CreateInstance(string typeName, object[] args)
    {
        Type type = this.FindType(typeName);
        ConstructorInfo[] constructors = type.GetConstructors();
        // Constructors are tried in the order reflection returns them, and the first that runs
        // with args without throwing wins. Any exception, including one from the constructor body,
        // moves on to the next, and null means none succeeded.
        for (int row = 0; row < constructors.Length; row++)
        {
            ConstructorInfo constructorInfo = constructors[row];
            try
            {
                object result = constructorInfo.Invoke(args);
                return result;
            }
            catch
            {
            }
        }
        return null;
    }

    public object InvokeMethod(object target, string methodName, object[] args)
    {
        return this.InvokeMethodOnInstance(target, methodName, args);
    }

    public object InvokeMethodOnInstance(object target, string methodName, object[] args)
    {
        return this.InvokeMethodCore(target.GetType(), target, methodName, args);
    }

    public object InvokeMethodOnType(Type type, object target, string methodName, object[] args)
    {
        return this.InvokeMethodCore(type, target, methodName, args);
    }

    public object InvokeMethodCore(Type type, object target, string methodName, object[] args)
    {
        // Public and non-public instance methods match; static ones do not.
        MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return method.Invoke(target, args);
    }

    public object GetPropertyValue(object target, string propertyName)
    {
        return this.GetPropertyValueOnType(target.GetType(), target, propertyName);
    }

    public object GetPropertyValueOnType(Type type, object target, string propertyName)
    {
        PropertyInfo property = type.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return property.GetValue(target, null);
    }

    public object GetStaticFieldValue(string typeName, string fieldName)
    {
        Type type = this.FindType(typeName);
        // Default flags find public fields only, and the null target requires a static field.
        FieldInfo field = type.GetField(fieldName);
        return field.GetValue(null);
    }
}
