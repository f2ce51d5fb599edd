/*
 * Base of the product's small dialogs: right-to-left layout, a fixed dialog border without
 * minimize or maximize boxes, centred on the screen.
 */
using System.Windows.Forms;

public class RightToLeftBaseForm : Form
{
  public RightToLeftBaseForm()
  {
    this.RightToLeft = RightToLeft.Yes;
    this.RightToLeftLayout = true;
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.StartPosition = FormStartPosition.CenterScreen;
  }
}
