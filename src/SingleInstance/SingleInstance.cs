using System;
using System.Windows.Forms;

namespace SingleInstance
{
    public static class SingleInstance
    {
        public static void Run(Form form) { throw new NotImplementedException(); }
    }
}
