/*
 * Drives Form1 through reflection on its private fields and handlers, against a fresh temporary
 * folder that DLTID_ESCANER names as the scanner. Each test builds that folder and a Form1 in the
 * constructor, and Dispose deletes both. Documento and Imagen put a document file and PNG images
 * in the folder. Handlers run inside Dialogos, whose timer notes and closes message boxes and
 * hands other windows to step delegates, so modal windows don't stall the test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;

// One scanner folder, named by a process-wide variable, and one UI thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EscanerDNI.Tests
{
 public class Form1Tests : IDisposable
 {
  private const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
  private readonly string m_escaner = Path.Combine(Path.GetTempPath(), "escaner-" + Guid.NewGuid().ToString("N"));
  private readonly Form1 m_form;

  public Form1Tests()
  {
   Directory.CreateDirectory(m_escaner);
   // The control reads this variable on every call, so a test can redirect it midway, as the menu
   // test does.
   Environment.SetEnvironmentVariable("DLTID_ESCANER", m_escaner);
   m_form = new Form1();
  }

  public void Dispose()
  {
   m_form.Dispose();
   // The recursive delete also removes documento.txt, the images and any dataDoc.xml a test wrote.
   Directory.Delete(m_escaner, true);
  }

  private T Campo<T>(string nombre)
  {
   // A wrong name makes GetField return null, and the test then fails with a
   // NullReferenceException.
   return (T)typeof(Form1).GetField(nombre, Privado).GetValue(m_form);
  }

  private object Llamar(string metodo, params object[] args)
  {
   return typeof(Form1).GetMethod(metodo, Privado).Invoke(m_form, args);
  }

  /// <summary>Calls a handler of Form1 as its button or menu does, and returns the messages it shows.</summary>
  private List<string> Pulsar(string handler, params Action<Form>[] pasos)
  {
   // Form1 is passed as the sender, with empty event arguments.
   return Dialogos(() => Llamar(handler, m_form, EventArgs.Empty), pasos);
  }

  /// <summary>
  /// Runs accion while a timer answers the windows that it opens: a message box is noted as
  /// "caption: text" and closed, any other window goes to the next of pasos. A step runs after the
  /// tick, since Mono's timer does not tick again while its handler waits on a modal window.
  /// </summary>
  private static List<string> Dialogos(Action accion, params Action<Form>[] pasos)
  {
   List<string> mensajes = new List<string>();
   int siguiente = 0;
   using (Timer timer = new Timer { Interval = 100 })
   {
    timer.Tick += delegate
    {
     // Between the start of accion and its first window there may be nothing open yet.
     if (Application.OpenForms.Count == 0)
      return;
     // The most recently opened window is taken as the one now waiting for an answer.
     Form f = Application.OpenForms[Application.OpenForms.Count - 1];
     FieldInfo texto = f.GetType().GetField("msgbox_text", Privado);
     if (texto != null)
     {
      // A message box shown without a caption is noted as ": text", which the failed-save test
      // relies on.
      mensajes.Add(f.Text + ": " + texto.GetValue(f));
      f.Close();
     }
     else if (siguiente < pasos.Length)
      f.BeginInvoke(pasos[siguiente++], f);
    };
    timer.Start();
    // accion runs on this thread, and the timer is disposed as soon as it returns.
    accion();
   }
   return mensajes;
  }

  private void Documento(int codigo, params string[] campos)
  {
   // codigo goes first; the control refuses the file when a type is requested and codigo differs
   // from it.
   File.WriteAllLines(Path.Combine(m_escaner, "documento.txt"),
    new[] { "codigo=" + codigo }.Concat(campos), Encoding.UTF8);
  }

  /// <summary>Draws an image whose width tells which file the picture shows.</summary>
  private string Imagen(string fichero, int ancho)
  {
   using (Bitmap b = new Bitmap(ancho, 10))
    b.Save(Path.Combine(m_escaner, fichero), ImageFormat.Png);
   // Only the bare name is returned, because the control prefixes image names with the scanner
   // folder.
   return fichero;
  }

  private List<string> Escanear(int indice)
  {
   Campo<ComboBox>("m_cbTipoDoc").SelectedIndex = indice;
   return Pulsar("m_btDocId_Click");
  }

  private int AnchoImagen()
  {
   Image imagen = Campo<PictureBox>("m_picImages").Image;
   // Zero stands for an empty picture box.
   return imagen == null ? 0 : imagen.Width;
  }

  [Fact]
  public void MainOpensTheWindowWithItsMenusAndSaveDisabled()
  {
   string titulo = null, menus = null;
   bool guardar = true;
   // The step gets the first window Main opens, and closing it is what lets the Invoke return.
   Dialogos(() => typeof(Form1).GetMethod("Main", Privado).Invoke(null, null), f =>
   {
    titulo = f.Text;
    menus = string.Join(",", f.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
    guardar = f.Controls["m_btSalvarXML"].Enabled;
    f.Close();
   });
   Assert.Equal("Escáner DNI / Pasaporte", titulo);
   Assert.Equal("Escaner,Registrar,Server", menus);
   Assert.False(guardar);
  }

  [Theory]
  [InlineData("menuSeleccionarFuente_Click", "Seleccionar fuente")]
  [InlineData("menuConfigurarServer_Click", "Configurar servidor")]
  public void MenuOperationShowsTheControlsErrorOnlyWhenItFails(string handler, string titulo)
  {
   Assert.Empty(Pulsar(handler));
   // This subfolder is never created, so the control's folder check fails and it returns the
   // no-scanner error.
   Environment.SetEnvironmentVariable("DLTID_ESCANER", Path.Combine(m_escaner, "apagado"));
   Assert.Equal(new[] { titulo + ": La operación ha devuelto el error: 'No se encuentra el escáner'" }, Pulsar(handler));
  }

  [Fact]
  public void DocIdScanListsTheFieldsEnablesSaveAndShowsTheFirstFace()
  {
   Documento(1, "tipo_documento=DNI", "numero_documento=12345678Z", "nombre=JOSÉ", "apellido1=MUÑOZ",
    "domicilio1=C. MAYOR 1", "pais=ESPAÑA", "sexo=M", "OCRB=IDESP<<<",
    "fichero_imagen1=" + Imagen("cara1.png", 10), "fichero_fotografia=" + Imagen("foto.png", 30));
   // Index 2 accepts a code-1 document, as the table in the next test shows.
   Assert.Empty(Escanear(2));
   // Empty apellido2 leaves a trailing space after the name, and the empty domicilio2 and
   // domicilio3 leave ", , ".
   Assert.Equal(new object[] { "-Tipo Documento: DNI", "-Número Documento: 12345678Z",
    "-Nombre: JOSÉ MUÑOZ ", "-Domicilio: C. MAYOR 1, , ", "-País: ESPAÑA", "-Sexo: M",
    "-Foto: " + Path.Combine(m_escaner, "foto.png"), "-Primera Cara: " + Path.Combine(m_escaner, "cara1.png"),
    "-OCRB: IDESP<<<" }, Campo<ListBox>("m_lstResults").Items.Cast<object>());
   Assert.True(Campo<Button>("m_btSalvarXML").Enabled);
   // Width 10 is cara1.png, the first face.
   Assert.Equal(10, AnchoImagen());
   Assert.Equal(PictureBoxSizeMode.StretchImage, Campo<PictureBox>("m_picImages").SizeMode);
   Rectangle lista = Campo<ListBox>("m_lstResults").Bounds;
   // The list must lie inside the client area without overlapping the picture.
   Assert.True(m_form.ClientRectangle.Contains(lista) && !Campo<PictureBox>("m_picImages").Bounds.IntersectsWith(lista));
  }

  [Fact]
  public void EachComboEntryAsksForItsOwnDocumentType()
  {
   // Entry i accepts a document whose code is codigos[i]; for example index 12 takes 4000 and
   // index 13 takes 12.
   int[] codigos = { 2000, 3000, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 4000, 12 };
   string cara = "fichero_imagen1=" + Imagen("cara1.png", 10);
   for (int i = 0; i < codigos.Length; i++)
   {
    Documento(codigos[i], "numero_documento=X" + i, cara);
    Assert.Empty(Escanear(i));
    Assert.True(Campo<Button>("m_btSalvarXML").Enabled, "index " + i);
   }
   // Index 3 accepts code 2, so this code-1 document is refused.
   Documento(1, "numero_documento=X", cara);
   Assert.Equal(new[] { "Escanear documento: La operación ha devuelto el error: 'El documento no es del tipo solicitado'" },
    Escanear(3));
   Assert.False(Campo<Button>("m_btSalvarXML").Enabled);
   // A refused scan also disables saving and clears the picture.
   Assert.Null(Campo<PictureBox>("m_picImages").Image);
   // Typing "DNI" in the combo, as it reaches Mono's edit box textbox_ctrl when the combo has one.
   Control edicion = (Control)typeof(ComboBox).GetField("textbox_ctrl", Privado).GetValue(Campo<ComboBox>("m_cbTipoDoc"));
   // The field is null when the combo has no edit box, and the typing is then skipped.
   if (edicion != null)
   {
    typeof(Control).GetMethod("OnKeyPress", Privado).Invoke(edicion, new object[] { new KeyPressEventArgs('D') });
    edicion.Text = "DNI";
   }
   // With DNI typed, or index 3 still selected when there is no edit box, a code-2 document must
   // scan without a message.
   Documento(2, "numero_documento=X", cara);
   Assert.Empty(Pulsar("m_btDocId_Click"));
  }

  [Fact]
  public void PassportScansOnlyAPassport()
  {
   Documento(2000, "numero_passaporte=PAA000001");
   Assert.Empty(Pulsar("m_btPasaporte_Click"));
   Assert.Equal(new object[] { "-Número Pasaporte: PAA000001" }, Campo<ListBox>("m_lstResults").Items.Cast<object>());
   Assert.True(Campo<Button>("m_btSalvarXML").Enabled);

   // A code-1 document is refused by the passport button, which also disables saving.
   Documento(1, "numero_documento=12345678Z");
   Assert.Equal(new[] { "Escanear pasaporte: La operación ha devuelto el error: 'El documento no es del tipo solicitado'" },
    Pulsar("m_btPasaporte_Click"));
   Assert.False(Campo<Button>("m_btSalvarXML").Enabled);
  }

  [Fact]
  public void PictureClicksCycleFirstFaceSecondFaceAndPhoto()
  {
   Documento(1, "fichero_imagen1=" + Imagen("cara1.png", 10), "fichero_imagen2=" + Imagen("cara2.png", 20),
    "fichero_fotografia=" + Imagen("foto.png", 30));
   // Index 0 accepts this code-1 document too.
   Escanear(0);
   List<int> anchos = new List<int> { AnchoImagen() };
   for (int i = 0; i < 3; i++)
   {
    Pulsar("m_picImages_Click");
    anchos.Add(AnchoImagen());
   }
   // The widths show first face, second face, photo, then back to the first face.
   Assert.Equal(new[] { 10, 20, 30, 10 }, anchos);
   Assert.Equal(PictureBoxSizeMode.StretchImage, Campo<PictureBox>("m_picImages").SizeMode);
  }

  [Fact]
  public void PictureClickStepsOverAnEmptySlot()
  {
   Documento(1, "fichero_imagen1=" + Imagen("cara1.png", 10), "fichero_fotografia=" + Imagen("foto.png", 30));
   Escanear(0);
   Pulsar("m_picImages_Click");
   // With no second face, one click goes from the first face straight to the photo.
   Assert.Equal(30, AnchoImagen());
   // Unlike the faces, the photo is expected centred rather than stretched.
   Assert.Equal(PictureBoxSizeMode.CenterImage, Campo<PictureBox>("m_picImages").SizeMode);
  }

  [Fact]
  public void SaveWritesTheNonEmptyFieldsInIso88591()
  {
   Documento(1, "tipo_documento=DNI", "numero_documento=12345678Z", "nombre=JOSÉ", "apellido1=MUÑOZ",
    "apellido2=", "pais=ESPAÑA", "sexo=M", "nacionalidad=ESP", "fecha_expedicion=01-01-2020", "OCRB=IDESP<<<",
    "fichero_imagen1=" + Imagen("cara1.png", 10));
   Escanear(0);
   string xml = Path.Combine(m_escaner, "dataDoc.xml");
   Assert.Equal(true, Llamar("CreateXMLFile", xml));

   XmlDocument doc = new XmlDocument();
   doc.Load(xml);
   // Only these five elements, in this order, are expected; the empty apellido2 is left out.
   Assert.Equal(new[] { "numero_documento", "nombre", "apellido1", "pais", "fichero_imagen1" },
    doc.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
   Assert.Equal("ESPAÑA", doc.DocumentElement["pais"].InnerText);
   // Ñ is the single byte 0xD1 in ISO-8859-1, whereas UTF-8 would write 0xC3 0x91.
   Assert.Contains((byte)0xD1, File.ReadAllBytes(xml));
  }

  [Fact]
  public void SaveReportsAFailedWriteAndReturnsFalse()
  {
   object ret = null;
   // The folder falta is never created, so writing the file fails.
   List<string> mensajes = Dialogos(() => ret = Llamar("CreateXMLFile", Path.Combine(m_escaner, "falta", "dataDoc.xml")));
   Assert.Equal(false, ret);
   Assert.StartsWith(": No se ha podido generar el fichero xml (", Assert.Single(mensajes));
  }

  [Theory]
  [InlineData("menuRegistrarDltId_Click", "Registrar DltId")]
  [InlineData("menuRegistrarDltIdServer_Click", "Registrar DltId Server")]
  public void RegistrationIsRefusedAndTheDialogStaysOpen(string handler, string titulo)
  {
   string abierto = null;
   // The first step types a code and registers, and the refusal's message box is caught; the
   // second step then finds the dialog and cancels it.
   List<string> mensajes = Pulsar(handler, d =>
   {
    d.Controls["m_txtCodigo"].Text = "ABCD-1234";
    ((Button)d.Controls["m_btRegistrar"]).PerformClick();
   }, d =>
   {
    abierto = d.Visible ? d.Text : null;
    ((Button)d.Controls["m_btCancelar"]).PerformClick();
   });
   Assert.Equal(new[] { titulo + ": La operación ha devuelto el error: 'Código de registro no válido'" }, mensajes);
   // Seeing the title again proves the dialog was still visible after the refusal.
   Assert.Equal(titulo, abierto);
  }
 }
}
