/*
 * Declares an internal class named AntFileInfoExtentions that has no members.
 */
using System.Windows;
using System.Windows.Controls;




namespace draveNo
{
    class AntFileInfoExtentions
    {
    }
}
