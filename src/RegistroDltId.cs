/*
 * Collects a registration code in a fixed-size modal dialog and passes it through the virtual
 * Registrar to the DltIdAx control given to the constructor. A zero result confirms and closes the
 * dialog; any other result shows that control's error text. Enter presses Registrar and Escape
 * presses Cancelar, through AcceptButton and CancelButton.
 */
using System;
using System.Windows.Forms;

namespace EscanerDNI
{
 /// <summary>
 /// Modal dialog that hands a registration code to the DltIdAx control it was given.
 /// </summary>
 public class RegistroDltId : System.Windows.Forms.Form
 {
  private System.Windows.Forms.Label label1;
  private System.Windows.Forms.TextBox m_txtCodigo;
  private System.Windows.Forms.Button m_btRegistrar;
  private System.Windows.Forms.Button m_btCancelar;
  protected AxDltIdAx3Lib.AxDltIdAx m_axDltIdAx;

  private const int DLT_SUCCESS = 0;

  public RegistroDltId(AxDltIdAx3Lib.AxDltIdAx axDltIdAx)
  {
   m_axDltIdAx = axDltIdAx;
   InitializeComponent();
  }

  private void InitializeComponent()
  {
   this.label1 = new System.Windows.Forms.Label();
   this.m_txtCodigo = new System.Windows.Forms.TextBox();
   this.m_btRegistrar = new System.Windows.Forms.Button();
   this.m_btCancelar = new System.Windows.Forms.Button();
   this.SuspendLayout();
   // 
   // label1
   // 
   this.label1.Location = new System.Drawing.Point(8, 12);
   this.label1.Name = "label1";
   this.label1.Size = new System.Drawing.Size(120, 16);
   this.label1.TabIndex = 0;
   this.label1.Text = "Código de registro:";
   // 
   // m_txtCodigo
   // 
   this.m_txtCodigo.Location = new System.Drawing.Point(128, 8);
   this.m_txtCodigo.Name = "m_txtCodigo";
   this.m_txtCodigo.Size = new System.Drawing.Size(200, 20);
   this.m_txtCodigo.TabIndex = 1;
   // 
   // m_btRegistrar
   // 
   this.m_btRegistrar.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.m_btRegistrar.Location = new System.Drawing.Point(160, 40);
   this.m_btRegistrar.Name = "m_btRegistrar";
   this.m_btRegistrar.Size = new System.Drawing.Size(80, 24);
   this.m_btRegistrar.TabIndex = 2;
   this.m_btRegistrar.Text = "Registrar";
   this.m_btRegistrar.Click += new System.EventHandler(this.m_btRegistrar_Click);
   // 
   // m_btCancelar
   // 
   this.m_btCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
   this.m_btCancelar.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.m_btCancelar.Location = new System.Drawing.Point(248, 40);
   this.m_btCancelar.Name = "m_btCancelar";
   this.m_btCancelar.Size = new System.Drawing.Size(80, 24);
   this.m_btCancelar.TabIndex = 3;
   this.m_btCancelar.Text = "Cancelar";
   // 
   // RegistroDltId
   // 
   this.AcceptButton = this.m_btRegistrar;
   this.CancelButton = this.m_btCancelar;
   this.ClientSize = new System.Drawing.Size(336, 72);
   this.Controls.Add(this.label1);
   this.Controls.Add(this.m_txtCodigo);
   this.Controls.Add(this.m_btRegistrar);
   this.Controls.Add(this.m_btCancelar);
   this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
   this.MaximizeBox = false;
   this.MinimizeBox = false;
   this.Name = "RegistroDltId";
   this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
   this.Text = "Registrar DltId";
   this.ResumeLayout(false);
   this.PerformLayout();
  }

  /// <summary>
  /// Hands the code to the control; RegistroDltIdServer registers the control's server instead.
  /// </summary>
  protected virtual int Registrar(string codigo)
  {
   return m_axDltIdAx.DLTRegister(codigo);
  }

  private void m_btRegistrar_Click(object sender, System.EventArgs e)
  {
   // As in Form1, a nonzero result is shown with the control's DLTGetError text and the dialog
   // stays open for another try.
   int resu=Registrar(m_txtCodigo.Text);
   if (resu != DLT_SUCCESS)
   {
    string msg=m_axDltIdAx.DLTGetError(resu);
    System.Windows.Forms.MessageBox.Show("La operación ha devuelto el error: '" + msg + "'",this.Text);
    return;
   }
   System.Windows.Forms.MessageBox.Show("El registro se ha realizado correctamente",this.Text);
   // Closing a modal form whose DialogResult is still None sets it to Cancel, so a ShowDialog
   // caller sees Cancel after a success too.
   this.Close();
  }
 }
}
