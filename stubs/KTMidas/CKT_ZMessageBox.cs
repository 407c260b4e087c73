// Stand-in for the host framework's KTMidas.CKT_ZMessageBox: a plain message
// form with the text, the severity in the title and an OK button.
using System.Drawing;
using System.Windows.Forms;

namespace KTMidas
{
    public class CKT_ZMessageBox : Form
    {
        public CKT_ZMessageBox(KT_ErrorSeverity Severity, string Text, string Caption)
        {
            Label label = new Label();
            Button ok = new Button();

            this.Text = Caption + " (" + Severity + ")";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(340, 120);

            label.Text = Text;
            label.SetBounds(12, 12, 316, 60);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(132, 84, 76, 26);

            this.Controls.Add(label);
            this.Controls.Add(ok);
            this.AcceptButton = ok;
        }
    }
}
