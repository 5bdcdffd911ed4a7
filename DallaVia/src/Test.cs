/*
 * Defines an empty 300 by 300 form titled Test; Dispose releases its component container only when
 * disposing is true.
 */
using System.Windows.Forms;


namespace Ixnelix {
  public class Test : Form {
    private System.ComponentModel.Container components = null;

    public Test() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      this.Size = new System.Drawing.Size(300, 300);
      this.Text = "Test";
    }
  }
}
