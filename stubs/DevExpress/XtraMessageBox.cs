// Stand-in for DevExpress's XtraMessageBox: hands on to WinForms' MessageBox.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }
    }
}
