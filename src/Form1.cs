/*
 * A Windows Forms front end that drives an ActiveX recognition control to scan identity documents
 * or passports, list the recognized fields, cycle through the scanned images and save the fields
 * as XML. The scan buttons ask the control for a document asynchronously and repeat the request
 * synchronously when it answers DLT_WAITING. On success, ShowResults reads every field back from
 * the control, fills the list, enables saving and shows the first image. The control keeps the
 * last successful result, so the list, the image cycling and the XML file all read from it rather
 * than from fields of this form. A successful save ends the process.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace EscanerDNI
{
 public class Form1 : System.Windows.Forms.Form
    {
  private System.Windows.Forms.MainMenu mainMenu1;
  private System.Windows.Forms.MenuItem menuItem1;
  private System.Windows.Forms.MenuItem menuItem3;
  private System.Windows.Forms.MenuItem menuItem7;
  private System.Windows.Forms.MenuItem menuSeleccionarFuente;
  private System.Windows.Forms.MenuItem menuRegistrarDltId;
  private System.Windows.Forms.MenuItem menuRegistrarDltIdServer;
  private System.Windows.Forms.MenuItem menuTicketsRestaurant;
  private System.Windows.Forms.MenuItem menuConfigurarServer;
  private System.Windows.Forms.GroupBox groupBox1;
  private System.Windows.Forms.Label label1;
  private System.Windows.Forms.Button m_btPasaporte;
  private System.Windows.Forms.Button m_btSalvarXML;
  private System.Windows.Forms.Button m_btDocId;
  private System.Windows.Forms.ComboBox m_cbTipoDoc;
  private System.Windows.Forms.ListBox m_lstResults;
  private System.Windows.Forms.PictureBox m_picImages;
  /// <summary>
  /// Slot of the next image to show: 0 is the first face, 1 the second face and 2 the photograph.
  /// ShowNextImage moves it around the cycle 0, 1, 2, 0, and ShowResults resets it to 0 after each
  /// scan.
  /// </summary>
  private int m_currentImage;
  /// <summary>
  /// The single control instance that scans, stores the last result and answers every DLTGet call;
  /// the registration dialogs are given this same instance.
  /// </summary>
  private AxDltIdAx3Lib.AxDltIdAx m_axDltIdAx;
  private System.ComponentModel.IContainer components;

  /// <summary>
  /// Return codes and call modes for the control: DLT_SUCCESS is zero, and DLT_WAITING from an
  /// asynchronous request leads the scan handlers to repeat it synchronously. DLT_SOURCE_SELECT and
  /// DLT_CONFIGURE_SERVER are operation codes for DLTDoOperation.
  /// </summary>
  private const int DLT_SUCCESS = 0;
  private const int DLT_WAITING = 1;
  private const int DLT_CANCELED = -200;
  private const int DLT_SYNCHRONOUS = 0;
  private const int DLT_ASYNCHRONOUS = 1;
  private const int DLT_SOURCE_SELECT = 6;
  private const int DLT_CONFIGURE_SERVER = 7;

  /// <summary>
  /// Document type codes passed to DLTGetDocument; the identity button takes them from tableTipoDoc
  /// by combo box position, and the passport button uses DLT_DOCUMENT_PASSPORT directly.
  /// </summary>
  private const int DLT_DOCUMENT_UNKNOWN = 0;
  private const int DLT_DOCUMENT_ESPANA = 1;
  private const int DLT_DOCUMENT_FRANCIA = 2;
  private const int DLT_DOCUMENT_ALEMANIA = 3;
  private const int DLT_DOCUMENT_PORTUGAL = 4;
  private const int DLT_DOCUMENT_HOLANDA = 5;
  private const int DLT_DOCUMENT_ITALIA = 6;
  private const int DLT_DOCUMENT_BELGICA = 7;
  private const int DLT_DOCUMENT_SUIZA = 8;
  private const int DLT_DOCUMENT_HUNGRIA = 9;
  private const int DLT_DOCUMENT_FINLANDIA = 10;
  private const int DLT_DOCUMENT_MARRUECOS = 12;
  private const int DLT_DOCUMENT_PASSPORT = 2000;
  private const int DLT_DOCUMENT_BITMAP_IMAGE = 3000;
  private const int DLT_DOCUMENT_ESPANA_PERMISO_CONDUCIR = 4000;

  /// <summary>
  /// Wide and ANSI entry points of the native library that take a document type and fill a
  /// DLT_ID_Doc2 passed by reference.
  /// </summary>
  [DllImport("DLT_id", EntryPoint="DLT_GET_DOCUMENT2W")]
  private static extern int DLT_GET_DOCUMENT2W(int tipoDoc, ref DLT_ID_Doc2 doc2);

  [DllImport("DLT_id", EntryPoint="DLT_GET_DOCUMENT2A")]
  private static extern int DLT_GET_DOCUMENT2A(int tipoDoc, ref DLT_ID_Doc2 doc2);

  /// <summary>
  /// Marshalled as a sequential struct of BSTR pointers, so the field order and count must match
  /// the native layout exactly; reordering or inserting a field shifts every later value.
  /// </summary>
  private struct DLT_ID_Doc2
  {
   [MarshalAs(UnmanagedType.BStr)]
   public string numero_documento;
   [MarshalAs(UnmanagedType.BStr)]
   public string numero_passaporte;
   [MarshalAs(UnmanagedType.BStr)]
   public string tipo_documento;

   [MarshalAs(UnmanagedType.BStr)]
   public string apellido1;
   [MarshalAs(UnmanagedType.BStr)]
   public string apellido2;
   [MarshalAs(UnmanagedType.BStr)]
   public string nombre;

   [MarshalAs(UnmanagedType.BStr)]
   public string sexo;
   [MarshalAs(UnmanagedType.BStr)]
   public string pais;
   [MarshalAs(UnmanagedType.BStr)]
   public string nacionalidad;

   [MarshalAs(UnmanagedType.BStr)]
   public string domicilio1;
   [MarshalAs(UnmanagedType.BStr)]
   public string domicilio2;
   [MarshalAs(UnmanagedType.BStr)]
   public string domicilio3;

   [MarshalAs(UnmanagedType.BStr)]
   public string localidad_nacimiento;
   [MarshalAs(UnmanagedType.BStr)]
   public string provincia_nacimiento;

   [MarshalAs(UnmanagedType.BStr)]
   public string hijo_de;

   [MarshalAs(UnmanagedType.BStr)]
   public string fecha_nacimiento;
   [MarshalAs(UnmanagedType.BStr)]
   public string fecha_validez;
   [MarshalAs(UnmanagedType.BStr)]
   public string fecha_expedicion;

   [MarshalAs(UnmanagedType.BStr)]
   public string OCRB;

   [MarshalAs(UnmanagedType.BStr)]
   public string fichero_imagen1;
   [MarshalAs(UnmanagedType.BStr)]
   public string fichero_imagen2;
   [MarshalAs(UnmanagedType.BStr)]
   public string fichero_fotografia;
  };

  public Form1()
  {
   InitializeComponent();
  }

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing )
  {
   // components holds only what InitializeComponent registered with it, and it is disposed only on
   // an explicit Dispose, not from the finalizer path.
   if(disposing && components != null)
   {
    components.Dispose();
   }

   base.Dispose(disposing);
  }

  /// <summary>
  /// The item order of m_cbTipoDoc must stay in step with tableTipoDoc in m_btDocId_Click, because
  /// the selected index is used to look up the type code. The save button starts disabled and only
  /// ShowResults enables it; the ActiveX control restores its state from the form resources between
  /// BeginInit and EndInit.
  /// </summary>
  private void InitializeComponent()
  {
   this.components = new System.ComponentModel.Container();
   System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
   this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
   this.menuItem1 = new System.Windows.Forms.MenuItem();
   this.menuSeleccionarFuente = new System.Windows.Forms.MenuItem();
   this.menuItem3 = new System.Windows.Forms.MenuItem();
   this.menuRegistrarDltId = new System.Windows.Forms.MenuItem();
   this.menuRegistrarDltIdServer = new System.Windows.Forms.MenuItem();
   this.menuTicketsRestaurant = new System.Windows.Forms.MenuItem();
   this.menuItem7 = new System.Windows.Forms.MenuItem();
   this.menuConfigurarServer = new System.Windows.Forms.MenuItem();
   this.groupBox1 = new System.Windows.Forms.GroupBox();
   this.m_btPasaporte = new System.Windows.Forms.Button();
   this.m_cbTipoDoc = new System.Windows.Forms.ComboBox();
   this.label1 = new System.Windows.Forms.Label();
   this.m_btDocId = new System.Windows.Forms.Button();
   this.m_btSalvarXML = new System.Windows.Forms.Button();
   this.m_lstResults = new System.Windows.Forms.ListBox();
   this.m_picImages = new System.Windows.Forms.PictureBox();
   this.m_axDltIdAx = new AxDltIdAx3Lib.AxDltIdAx();
   this.groupBox1.SuspendLayout();
   ((System.ComponentModel.ISupportInitialize)(this.m_picImages)).BeginInit();
   ((System.ComponentModel.ISupportInitialize)(this.m_axDltIdAx)).BeginInit();
   this.SuspendLayout();
   // 
   // mainMenu1
   // 
   this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                      this.menuItem1,
                      this.menuItem3,
                      this.menuItem7});
   // 
   // menuItem1
   // 
   this.menuItem1.Index = 0;
   this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                     this.menuSeleccionarFuente});
   this.menuItem1.Text = "Escaner";
   // 
   // menuSeleccionarFuente
   // 
   this.menuSeleccionarFuente.Index = 0;
   this.menuSeleccionarFuente.Text = "Seleccionar Fuente";
   this.menuSeleccionarFuente.Click += new System.EventHandler(this.menuSeleccionarFuente_Click);
   // 
   // menuItem3
   // 
   this.menuItem3.Index = 1;
   this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                     this.menuRegistrarDltId,
                     this.menuRegistrarDltIdServer,
                     this.menuTicketsRestaurant});
   this.menuItem3.Text = "Registrar";
   // 
   // menuRegistrarDltId
   // 
   this.menuRegistrarDltId.Index = 0;
   this.menuRegistrarDltId.Text = "DltId";
   this.menuRegistrarDltId.Click += new System.EventHandler(this.menuRegistrarDltId_Click);
   // 
   // menuRegistrarDltIdServer
   // 
   this.menuRegistrarDltIdServer.Index = 1;
   this.menuRegistrarDltIdServer.Text = "DltId Server";
   this.menuRegistrarDltIdServer.Click += new System.EventHandler(this.menuRegistrarDltIdServer_Click);
   // 
   // menuTicketsRestaurant
   // 
   this.menuTicketsRestaurant.Index = 2;
   this.menuTicketsRestaurant.Text = "";
   // 
   // menuItem7
   // 
   this.menuItem7.Index = 2;
   this.menuItem7.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                     this.menuConfigurarServer});
   this.menuItem7.Text = "Server";
   // 
   // menuConfigurarServer
   // 
   this.menuConfigurarServer.Index = 0;
   this.menuConfigurarServer.Text = "Configurar";
   this.menuConfigurarServer.Click += new System.EventHandler(this.menuConfigurarServer_Click);
   // 
   // groupBox1
   // 
   this.groupBox1.Controls.Add(this.m_btPasaporte);
   this.groupBox1.Controls.Add(this.m_cbTipoDoc);
   this.groupBox1.Controls.Add(this.label1);
   this.groupBox1.Controls.Add(this.m_btDocId);
   this.groupBox1.Location = new System.Drawing.Point(8, 1);
   this.groupBox1.Name = "groupBox1";
   this.groupBox1.Size = new System.Drawing.Size(328, 80);
   this.groupBox1.TabIndex = 1;
   this.groupBox1.TabStop = false;
   this.groupBox1.Text = "Reconocer";
   // 
   // m_btPasaporte
   // 
   this.m_btPasaporte.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.m_btPasaporte.Location = new System.Drawing.Point(16, 48);
   this.m_btPasaporte.Name = "m_btPasaporte";
   this.m_btPasaporte.Size = new System.Drawing.Size(144, 24);
   this.m_btPasaporte.TabIndex = 3;
   this.m_btPasaporte.Text = "Pasaporte";
   this.m_btPasaporte.Click += new System.EventHandler(this.m_btPasaporte_Click);
   // 
   // m_cbTipoDoc
   // 
   this.m_cbTipoDoc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
   this.m_cbTipoDoc.Items.AddRange(new object[] {
             "Autodetectar",
             "Imagen",
             "España",
             "Francia",
             "Alemania",
             "Portugal",
             "Holanda",
             "Italia",
             "Belgica",
             "Suiza",
             "Hungria",
             "Finlandia",
             "Permiso Conducir Esp",
             "Marruecos"});
   this.m_cbTipoDoc.Location = new System.Drawing.Point(196, 27);
   this.m_cbTipoDoc.Name = "m_cbTipoDoc";
   this.m_cbTipoDoc.Size = new System.Drawing.Size(120, 21);
   this.m_cbTipoDoc.TabIndex = 2;
   this.m_cbTipoDoc.Text = "Autodetectar";
   // 
   // label1
   // 
   this.label1.Location = new System.Drawing.Point(168, 32);
   this.label1.Name = "label1";
   this.label1.Size = new System.Drawing.Size(24, 16);
   this.label1.TabIndex = 1;
   this.label1.Text = "de";
   // 
   // m_btDocId
   // 
   this.m_btDocId.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.m_btDocId.Location = new System.Drawing.Point(16, 24);
   this.m_btDocId.Name = "m_btDocId";
   this.m_btDocId.Size = new System.Drawing.Size(144, 24);
   this.m_btDocId.TabIndex = 0;
   this.m_btDocId.Text = "Documento de Identidad";
   this.m_btDocId.Click += new System.EventHandler(this.m_btDocId_Click);
   // 
   // m_btSalvarXML
   // 
   this.m_btSalvarXML.Enabled = false;
   this.m_btSalvarXML.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.m_btSalvarXML.Location = new System.Drawing.Point(344, 6);
   this.m_btSalvarXML.Name = "m_btSalvarXML";
   this.m_btSalvarXML.Size = new System.Drawing.Size(172, 75);
   this.m_btSalvarXML.TabIndex = 2;
   this.m_btSalvarXML.Text = "Guardar Resultados";
   this.m_btSalvarXML.Click += new System.EventHandler(this.m_btSalvarXML_Click);
   // 
   // m_lstResults
   // 
   this.m_lstResults.Location = new System.Drawing.Point(8, 391);
   this.m_lstResults.Name = "m_lstResults";
   this.m_lstResults.Size = new System.Drawing.Size(508, 186);
   this.m_lstResults.TabIndex = 3;
   // 
   // m_picImages
   // 
   this.m_picImages.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
   this.m_picImages.Location = new System.Drawing.Point(8, 87);
   this.m_picImages.Name = "m_picImages";
   this.m_picImages.Size = new System.Drawing.Size(508, 298);
   this.m_picImages.TabIndex = 4;
   this.m_picImages.TabStop = false;
   this.m_picImages.Click += new System.EventHandler(this.m_picImages_Click);
   // 
   // m_axDltIdAx
   // 
   this.m_axDltIdAx.Enabled = true;
   this.m_axDltIdAx.Location = new System.Drawing.Point(179, 179);
   this.m_axDltIdAx.Name = "m_axDltIdAx";
   this.m_axDltIdAx.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("m_axDltIdAx.OcxState")));
   this.m_axDltIdAx.Size = new System.Drawing.Size(192, 192);
   this.m_axDltIdAx.TabIndex = 7;
   // 
   // Form1
   // 
   this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
   this.ClientSize = new System.Drawing.Size(526, 583);
   this.Controls.Add(this.m_axDltIdAx);
   this.Controls.Add(this.m_picImages);
   this.Controls.Add(this.m_lstResults);
   this.Controls.Add(this.m_btSalvarXML);
   this.Controls.Add(this.groupBox1);
   this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
   this.MaximizeBox = false;
   this.Menu = this.mainMenu1;
   this.MinimizeBox = false;
   this.Name = "Form1";
   this.Text = "Escáner DNI / Pasaporte";
   this.groupBox1.ResumeLayout(false);
   ((System.ComponentModel.ISupportInitialize)(this.m_picImages)).EndInit();
   ((System.ComponentModel.ISupportInitialize)(this.m_axDltIdAx)).EndInit();
   this.ResumeLayout(false);

  }

  /// <summary>
  /// The main entry point for the application.
  /// </summary>
  [STAThread]
   static void Main() 
  {
   // Visual styles must be enabled before any window is created for them to apply.
   Application.EnableVisualStyles();
   Application.DoEvents();
   // The using block disposes the form, and with it the control, once the message loop returns.
   using(Form1 form = new Form1()) 
   {
    // Show the system's topmost window.
    form.TopMost = true;
    Application.Run(form);
   }
  }

  private void menuSeleccionarFuente_Click(object sender, System.EventArgs e)
  {
   // Runs source selection asynchronously; any nonzero result is turned into text by DLTGetError
   // and shown, and nothing else changes.
   int resu=m_axDltIdAx.DLTDoOperation(DLT_SOURCE_SELECT,DLT_ASYNCHRONOUS);
   if (resu != DLT_SUCCESS)
   {
    string msg=m_axDltIdAx.DLTGetError(resu);
    System.Windows.Forms.MessageBox.Show("La operación ha devuelto el error: '" + msg + "'","Seleccionar fuente");
   }
  }

  private void menuRegistrarDltId_Click(object sender, System.EventArgs e)
  {
   // The dialog receives the shared control so its registration acts on the same instance that
   // scans; ShowDialog blocks until it closes.
   RegistroDltId r=new RegistroDltId(m_axDltIdAx);
   r.ShowDialog();
  }

  private void menuRegistrarDltIdServer_Click(object sender, System.EventArgs e)
  {
   RegistroDltIdServer r=new RegistroDltIdServer(m_axDltIdAx);
   r.ShowDialog();
  }

  private void menuConfigurarServer_Click(object sender, System.EventArgs e)
  {
   // Same pattern as source selection: an asynchronous operation whose nonzero result is reported
   // through DLTGetError.
   int resu = m_axDltIdAx.DLTDoOperation(DLT_CONFIGURE_SERVER, DLT_ASYNCHRONOUS);
   if (resu != DLT_SUCCESS)
   {
    string msg = m_axDltIdAx.DLTGetError(resu);
    System.Windows.Forms.MessageBox.Show("La operación ha devuelto el error: '" + msg + "'", "Configurar servidor");
   }
  }

  private void m_btDocId_Click(object sender, System.EventArgs e)
  {
   // Saving is disabled and the image cleared before scanning, so a canceled or failed scan cannot
   // save; the list keeps the previous results until a scan succeeds.
   m_btSalvarXML.Enabled = false;
   m_picImages.Image = null;

   // Indexed by the combo box position, for example position 1 "Imagen" gives 3000, 12 "Permiso
   // Conducir Esp" gives 4000 and 13 "Marruecos" gives 12.
   int[] tableTipoDoc = { DLT_DOCUMENT_UNKNOWN, DLT_DOCUMENT_BITMAP_IMAGE,
     DLT_DOCUMENT_ESPANA, DLT_DOCUMENT_FRANCIA, DLT_DOCUMENT_ALEMANIA,
     DLT_DOCUMENT_PORTUGAL, DLT_DOCUMENT_HOLANDA, DLT_DOCUMENT_ITALIA,
     DLT_DOCUMENT_BELGICA, DLT_DOCUMENT_SUIZA, DLT_DOCUMENT_HUNGRIA,
     DLT_DOCUMENT_FINLANDIA, DLT_DOCUMENT_ESPANA_PERMISO_CONDUCIR, 
     DLT_DOCUMENT_MARRUECOS};

   // The asynchronous request may complete at once; only when it returns DLT_WAITING is the same
   // type requested again in synchronous mode, which blocks until the final result.
   int resu = m_axDltIdAx.DLTGetDocument(tableTipoDoc[m_cbTipoDoc.SelectedIndex], DLT_ASYNCHRONOUS);
   if (resu == DLT_WAITING)
    resu = m_axDltIdAx.DLTGetDocument(tableTipoDoc[m_cbTipoDoc.SelectedIndex], DLT_SYNCHRONOUS);
   if (resu != DLT_SUCCESS)
   {
    // A cancellation ends the scan quietly, with no message and saving still disabled.
    if (resu == DLT_CANCELED)
     return;
    string msg=m_axDltIdAx.DLTGetError(resu);
    System.Windows.Forms.MessageBox.Show("La operación ha devuelto el error: '" + msg + "'","Escanear documento");
    return;
   }
   // Reached only on DLT_SUCCESS, so ShowResults reads a fresh result from the control.
   ShowResults();
  }

  private void m_btPasaporte_Click(object sender, System.EventArgs e)
  {
   m_btSalvarXML.Enabled = false;
   m_picImages.Image = null;

   // As for the identity document, DLT_WAITING is followed by the same request in synchronous mode.
   int resu=m_axDltIdAx.DLTGetDocument(DLT_DOCUMENT_PASSPORT,
            DLT_ASYNCHRONOUS);
   if (resu == DLT_WAITING)
    resu = m_axDltIdAx.DLTGetDocument(DLT_DOCUMENT_PASSPORT, DLT_SYNCHRONOUS);
   if (resu != DLT_SUCCESS)
   {
    if (resu == DLT_CANCELED)
     return;
    string msg=m_axDltIdAx.DLTGetError(resu);
    System.Windows.Forms.MessageBox.Show("La operación ha devuelto el error: '" + msg + "'","Escanear pasaporte");
    return;
   }
   ShowResults();
  }

  /// <summary>
  /// The file goes next to the executable as dataDoc.xml, overwriting any earlier one; on success
  /// the process exits with code 1, and on failure the form stays open after the error message.
  /// </summary>
  private void m_btSalvarXML_Click(object sender, System.EventArgs e)
  {
   bool ret=CreateXMLFile(System.AppDomain.CurrentDomain.BaseDirectory + "dataDoc.xml");
   if (ret==true)
    Environment.Exit(1);	 
  }

  /// <summary>
  /// Builds the XML by hand, one element per line, skipping any field the control returns as empty.
  /// The encoding passed to StreamWriter matches the one in the declaration line. It writes fewer
  /// fields than ShowResults lists: document type, parentage, issue date, nationality, sex and OCRB
  /// are not saved. Any exception is shown in a message box and makes the method return false.
  /// </summary>
  private bool CreateXMLFile(string targetPath)
  {
   bool bRet=true;
   try 
   {
    // Create a TextWriter.
    TextWriter tw = new StreamWriter(targetPath, false, System.Text.Encoding.GetEncoding("ISO-8859-1"));
    tw.WriteLine("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?> ");
    tw.WriteLine("<Documento>  ");
    string sVal;
    if ((sVal=m_axDltIdAx.DLTGetNumeroDocumento())!="")
     tw.WriteLine("\t<numero_documento>" + sVal + "</numero_documento>");
    if ((sVal=m_axDltIdAx.DLTGetNumeroPassaporte())!="")
     tw.WriteLine("\t<numero_pasaporte>" + sVal + "</numero_pasaporte>");
    if ((sVal=m_axDltIdAx.DLTGetNombre())!="")
     tw.WriteLine("\t<nombre>" + sVal + "</nombre>");
    if ((sVal=m_axDltIdAx.DLTGetApellido1())!="")
     tw.WriteLine("\t<apellido1>" + sVal + "</apellido1>");
    if ((sVal=m_axDltIdAx.DLTGetApellido2())!="")
     tw.WriteLine("\t<apellido2>" + sVal + "</apellido2>");
    if ((sVal=m_axDltIdAx.DLTGetLocalidadNacimiento())!="")
     tw.WriteLine("\t<localidad_nacimiento>" + sVal + "</localidad_nacimiento>");
    if ((sVal=m_axDltIdAx.DLTGetProvinciaNacimiento())!="")
     tw.WriteLine("\t<provincia_nacimiento>" + sVal + "</provincia_nacimiento>");

    if ((sVal=m_axDltIdAx.DLTGetDomicilio1())!="")
     tw.WriteLine("\t<domicilio1>" + sVal + "</domicilio1>");
    if ((sVal=m_axDltIdAx.DLTGetDomicilio2())!="")
     tw.WriteLine("\t<domicilio2>" + sVal + "</domicilio2>");
    if ((sVal=m_axDltIdAx.DLTGetDomicilio3())!="")
     tw.WriteLine("\t<domicilio3>" + sVal + "</domicilio3>");

    if ((sVal=m_axDltIdAx.DLTGetFechaNacimiento())!="")
     tw.WriteLine("\t<fecha_nacimiento>" + sVal + "</fecha_nacimiento>");
    if ((sVal=m_axDltIdAx.DLTGetFechaValidez())!="")
     tw.WriteLine("\t<fecha_validez>" + sVal + "</fecha_validez>");
    if ((sVal=m_axDltIdAx.DLTGetPais())!="")
     tw.WriteLine("\t<pais>" + sVal + "</pais>");

    if ((sVal=m_axDltIdAx.DLTGetFicheroFotografia())!="")
     tw.WriteLine("\t<fichero_fotografia>" + sVal + "</fichero_fotografia>");
    if ((sVal=m_axDltIdAx.DLTGetFicheroImagen1())!="")
     tw.WriteLine("\t<fichero_imagen1>" + sVal + "</fichero_imagen1>");
    if ((sVal=m_axDltIdAx.DLTGetFicheroImagen2())!="")
     tw.WriteLine("\t<fichero_imagen2>" + sVal + "</fichero_imagen2>");
    tw.WriteLine("</Documento>");
    tw.Flush();
    tw.Close();
   }
   catch (Exception e)
   {
    System.Windows.Forms.MessageBox.Show("No se ha podido generar el fichero xml (" + e.Message + ")");
    bRet=false;
   }
   return(bRet);
  }

  /// <summary>
  /// If the slot just tried has no image, one more call tries the next slot. For example, with the
  /// first face shown and no second face, the first call returns false and moves to slot 2, and the
  /// second call shows the photograph. If two slots in a row are empty, the picture does not
  /// change.
  /// </summary>
  private void m_picImages_Click(object sender, System.EventArgs e)
  {
   if (!ShowNextImage())
    ShowNextImage();
  }

  /// <summary>
  /// Each line is added only when its leading field is non-empty. The name line appends both
  /// surnames and the address line appends the second and third address fields even when those are
  /// empty. Enabling save here is what allows m_btSalvarXML_Click to run, and the image cursor is
  /// reset so that the first face shows first.
  /// </summary>
  private void ShowResults()
  {
   m_lstResults.Items.Clear();
   m_btSalvarXML.Enabled=true;
   string sVal;

   if ((sVal=m_axDltIdAx.DLTGetTipoDocumento())!="")
    m_lstResults.Items.Add("-Tipo Documento: " + sVal);

   if ((sVal=m_axDltIdAx.DLTGetNumeroDocumento())!="")
    m_lstResults.Items.Add("-Número Documento: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetNumeroPassaporte())!="")
    m_lstResults.Items.Add("-Número Pasaporte: " + sVal);

   if ((sVal=m_axDltIdAx.DLTGetNombre())!="")
    m_lstResults.Items.Add("-Nombre: " + sVal + " " + m_axDltIdAx.DLTGetApellido1() + " " + m_axDltIdAx.DLTGetApellido2());

   if ((sVal=m_axDltIdAx.DLTGetLocalidadNacimiento())!="")
    m_lstResults.Items.Add("-Localidad Nacimiento: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetProvinciaNacimiento())!="")
    m_lstResults.Items.Add("-Provincia Nacimiento: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetHijoDe())!="")
    m_lstResults.Items.Add("-Hijo de: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetDomicilio1())!="")
    m_lstResults.Items.Add("-Domicilio: " + sVal + ", " + m_axDltIdAx.DLTGetDomicilio2() + ", " + m_axDltIdAx.DLTGetDomicilio3());

   if ((sVal=m_axDltIdAx.DLTGetFechaNacimiento())!="")
    m_lstResults.Items.Add("-Fecha Nacimiento: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFechaExpedicion())!="")
    m_lstResults.Items.Add("-Fecha Expedición: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFechaValidez())!="")
    m_lstResults.Items.Add("-Fecha Validez: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetNacionalidad())!="")
    m_lstResults.Items.Add("-Nacionalidad: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetPais())!="")
    m_lstResults.Items.Add("-País: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetSexo())!="")
    m_lstResults.Items.Add("-Sexo: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetFicheroFotografia())!="")
    m_lstResults.Items.Add("-Foto: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFicheroImagen1())!="")
    m_lstResults.Items.Add("-Primera Cara: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFicheroImagen2())!="")
    m_lstResults.Items.Add("-Segunda Cara: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetOCRB())!="")
    m_lstResults.Items.Add("-OCRB: "+sVal);

   m_currentImage=0;

   ShowNextImage();
  }

  /// <summary>
  /// The same listing as ShowResults, but it leaves the save button as it is.
  /// </summary>
  private void ShowResults3()
  {
   m_lstResults.Items.Clear();
   string sVal;

   if ((sVal=m_axDltIdAx.DLTGetTipoDocumento())!="")
    m_lstResults.Items.Add("-Tipo Documento: " + sVal);

   if ((sVal=m_axDltIdAx.DLTGetNumeroDocumento())!="")
    m_lstResults.Items.Add("-Número Documento: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetNumeroPassaporte())!="")
    m_lstResults.Items.Add("-Número Pasaporte: " + sVal);

   if ((sVal=m_axDltIdAx.DLTGetNombre())!="")
    m_lstResults.Items.Add("-Nombre: " + sVal + " " + m_axDltIdAx.DLTGetApellido1() + " " + m_axDltIdAx.DLTGetApellido2());

   if ((sVal=m_axDltIdAx.DLTGetLocalidadNacimiento())!="")
    m_lstResults.Items.Add("-Localidad Nacimiento: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetProvinciaNacimiento())!="")
    m_lstResults.Items.Add("-Provincia Nacimiento: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetHijoDe())!="")
    m_lstResults.Items.Add("-Hijo de: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetDomicilio1())!="")
    m_lstResults.Items.Add("-Domicilio: " + sVal + ", " + m_axDltIdAx.DLTGetDomicilio2() + ", " + m_axDltIdAx.DLTGetDomicilio3());

   if ((sVal=m_axDltIdAx.DLTGetFechaNacimiento())!="")
    m_lstResults.Items.Add("-Fecha Nacimiento: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFechaExpedicion())!="")
    m_lstResults.Items.Add("-Fecha Expedición: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFechaValidez())!="")
    m_lstResults.Items.Add("-Fecha Validez: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetNacionalidad())!="")
    m_lstResults.Items.Add("-Nacionalidad: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetPais())!="")
    m_lstResults.Items.Add("-País: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetSexo())!="")
    m_lstResults.Items.Add("-Sexo: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetFicheroFotografia())!="")
    m_lstResults.Items.Add("-Foto: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFicheroImagen1())!="")
    m_lstResults.Items.Add("-Primera Cara: "+sVal);
   if ((sVal=m_axDltIdAx.DLTGetFicheroImagen2())!="")
    m_lstResults.Items.Add("-Segunda Cara: "+sVal);

   if ((sVal=m_axDltIdAx.DLTGetOCRB())!="")
    m_lstResults.Items.Add("-OCRB: "+sVal);

   m_currentImage=0;

   ShowNextImage();
  }

  /// <summary>
  /// Shows the image for the current slot and advances the cursor even when that slot's file name
  /// is empty. It returns true only when an image was actually loaded. The photograph is centred at
  /// its own size, while the faces are stretched to fill the box. If Image.FromFile throws, the
  /// message goes to Trace, the cursor stays on the same slot because the assignment after the load
  /// is skipped, and false is returned.
  /// </summary>
  private bool ShowNextImage()
  {
   bool ret=false;

   try 
   {
    if (m_currentImage==1)
    {
     if (m_axDltIdAx.DLTGetFicheroImagen2()!="")
     {
      m_picImages.Image=Image.FromFile(m_axDltIdAx.DLTGetFicheroImagen2());
      m_picImages.SizeMode=PictureBoxSizeMode.StretchImage;
      ret=true;
     }
     m_currentImage=2;
    }
    else if (m_currentImage==2)
    {
     if (m_axDltIdAx.DLTGetFicheroFotografia()!="")
     {
      m_picImages.Image=Image.FromFile(m_axDltIdAx.DLTGetFicheroFotografia());
      m_picImages.SizeMode=PictureBoxSizeMode.CenterImage;
      ret=true;
     }
     m_currentImage=0;
    }
    else if (m_currentImage==0)
    {
     if (m_axDltIdAx.DLTGetFicheroImagen1()!="")
     {
      m_picImages.Image=Image.FromFile(m_axDltIdAx.DLTGetFicheroImagen1());
      m_picImages.SizeMode=PictureBoxSizeMode.StretchImage;
      ret=true;
     }
     m_currentImage=1;
    }
   }
   catch (Exception e)
   {
    Trace.Write("Show next image. Exception caught: "+e.Message);
   }

   return(ret);
  }
 }

}
