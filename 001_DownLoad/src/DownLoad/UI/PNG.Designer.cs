namespace DownLoad.UI {
    using System;
    
    
    /// <summary>
    ///   强类型资源类，用于查找 PNG.resx 中的图片。
    /// </summary>
    internal class PNG {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal PNG() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DownLoad.UI.PNG", typeof(PNG).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   文件夹按钮的图片。
        /// </summary>
        internal static System.Drawing.Bitmap _00053_14x12x8BPP_ {
            get {
                object obj = ResourceManager.GetObject("00053(14x12x8BPP)", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
