using System;
using System.Net;
using System.Windows.Forms;

namespace CyvoDor
{
    public class FormProxy : Form
    {
        public TextBox textBoxProxyAddress;
        public TextBox textBoxProxyLogin;
        public TextBox textBoxProxyPassword;
        public FormProxy(WebProxy proxy) { throw new NotImplementedException(); }
    }
}
