using System;
using System.Windows.Forms;

namespace DownLoad
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new DownLoad());
        }
    }
}
