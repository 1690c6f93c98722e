// STAND-IN for the scanner's ActiveX control AxDltIdAx3Lib.AxDltIdAx: the device and its maker's
// recognition code can't be had here, so this plain Control takes their place until the real
// interop assembly does. The scanner is the folder named by the environment variable DLTID_ESCANER;
// a document lying on it is the file documento.txt there, UTF-8 lines key=value with the field
// names of Form1's DLT_ID_Doc2 plus codigo, the document's type code. Registration is a licence
// check of the control's maker and is always refused.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AxDltIdAx3Lib
{
 public class AxDltIdAx : Control, ISupportInitialize
 {
  private const int DLT_SUCCESS = 0;
  private const int DLT_WAITING = 1;
  private const int DLT_SYNCHRONOUS = 0;
  private const int DLT_DOCUMENT_UNKNOWN = 0;
  private const int DLT_SOURCE_SELECT = 6;
  private const int DLT_CONFIGURE_SERVER = 7;
  private const int ERROR_SIN_ESCANER = -1;
  private const int ERROR_SIN_DOCUMENTO = -2;
  private const int ERROR_TIPO_DOCUMENTO = -3;
  private const int ERROR_OPERACION = -4;
  private const int ERROR_REGISTRO = -5;

  private Dictionary<string, string> m_campos = new Dictionary<string, string>();

  /// <summary>
  /// The stand-in has no view of its own, so it stays hidden and leaves the picture under it uncovered.
  /// </summary>
  public AxDltIdAx()
  {
   Visible = false;
  }

  public AxHost.State OcxState { get; set; }

  public void BeginInit() { }

  public void EndInit() { }

  private static string Escaner()
  {
   return Environment.GetEnvironmentVariable("DLTID_ESCANER");
  }

  public int DLTDoOperation(int operacion, int modo)
  {
   if (operacion != DLT_SOURCE_SELECT && operacion != DLT_CONFIGURE_SERVER)
    return ERROR_OPERACION;
   return Directory.Exists(Escaner()) ? DLT_SUCCESS : ERROR_SIN_ESCANER;
  }

  /// <summary>
  /// An asynchronous request only starts the read and returns DLT_WAITING; a synchronous one reads
  /// the document on the scanner. The fields are kept for the getters only on success.
  /// </summary>
  public int DLTGetDocument(int tipo, int modo)
  {
   if (modo != DLT_SYNCHRONOUS)
    return DLT_WAITING;
   string escaner = Escaner();
   if (!Directory.Exists(escaner))
    return ERROR_SIN_ESCANER;
   string fichero = Path.Combine(escaner, "documento.txt");
   if (!File.Exists(fichero))
    return ERROR_SIN_DOCUMENTO;
   Dictionary<string, string> campos = new Dictionary<string, string>();
   foreach (string linea in File.ReadAllLines(fichero, Encoding.UTF8))
   {
    int igual = linea.IndexOf('=');
    if (igual > 0)
     campos[linea.Substring(0, igual).Trim()] = linea.Substring(igual + 1).Trim();
   }
   if (tipo != DLT_DOCUMENT_UNKNOWN && Campo(campos, "codigo") != tipo.ToString())
    return ERROR_TIPO_DOCUMENTO;
   foreach (string clave in new string[] { "fichero_imagen1", "fichero_imagen2", "fichero_fotografia" })
    if (Campo(campos, clave) != "")
     campos[clave] = Path.Combine(escaner, campos[clave]);
   m_campos = campos;
   return DLT_SUCCESS;
  }

  public string DLTGetError(int codigo)
  {
   switch (codigo)
   {
    case ERROR_SIN_ESCANER: return "No se encuentra el escáner";
    case ERROR_SIN_DOCUMENTO: return "No hay ningún documento en el escáner";
    case ERROR_TIPO_DOCUMENTO: return "El documento no es del tipo solicitado";
    case ERROR_OPERACION: return "Operación desconocida";
    case ERROR_REGISTRO: return "Código de registro no válido";
    default: return "Error desconocido (" + codigo + ")";
   }
  }

  public int DLTRegister(string codigo) { return ERROR_REGISTRO; }

  public int DLTRegisterServer(string codigo) { return ERROR_REGISTRO; }

  private static string Campo(Dictionary<string, string> campos, string clave)
  {
   string valor;
   return campos.TryGetValue(clave, out valor) ? valor : "";
  }

  public string DLTGetTipoDocumento() { return Campo(m_campos, "tipo_documento"); }
  public string DLTGetNumeroDocumento() { return Campo(m_campos, "numero_documento"); }
  public string DLTGetNumeroPassaporte() { return Campo(m_campos, "numero_passaporte"); }
  public string DLTGetNombre() { return Campo(m_campos, "nombre"); }
  public string DLTGetApellido1() { return Campo(m_campos, "apellido1"); }
  public string DLTGetApellido2() { return Campo(m_campos, "apellido2"); }
  public string DLTGetSexo() { return Campo(m_campos, "sexo"); }
  public string DLTGetPais() { return Campo(m_campos, "pais"); }
  public string DLTGetNacionalidad() { return Campo(m_campos, "nacionalidad"); }
  public string DLTGetDomicilio1() { return Campo(m_campos, "domicilio1"); }
  public string DLTGetDomicilio2() { return Campo(m_campos, "domicilio2"); }
  public string DLTGetDomicilio3() { return Campo(m_campos, "domicilio3"); }
  public string DLTGetLocalidadNacimiento() { return Campo(m_campos, "localidad_nacimiento"); }
  public string DLTGetProvinciaNacimiento() { return Campo(m_campos, "provincia_nacimiento"); }
  public string DLTGetHijoDe() { return Campo(m_campos, "hijo_de"); }
  public string DLTGetFechaNacimiento() { return Campo(m_campos, "fecha_nacimiento"); }
  public string DLTGetFechaValidez() { return Campo(m_campos, "fecha_validez"); }
  public string DLTGetFechaExpedicion() { return Campo(m_campos, "fecha_expedicion"); }
  public string DLTGetOCRB() { return Campo(m_campos, "OCRB"); }
  public string DLTGetFicheroImagen1() { return Campo(m_campos, "fichero_imagen1"); }
  public string DLTGetFicheroImagen2() { return Campo(m_campos, "fichero_imagen2"); }
  public string DLTGetFicheroFotografia() { return Campo(m_campos, "fichero_fotografia"); }
 }
}
