namespace EscanerDNI
{
 /// <summary>
 /// The registration dialog for the DltIdAx control's server.
 /// </summary>
 public class RegistroDltIdServer : RegistroDltId
 {
  public RegistroDltIdServer(AxDltIdAx3Lib.AxDltIdAx axDltIdAx) : base(axDltIdAx)
  {
   this.Text = "Registrar DltId Server";
  }

  protected override int Registrar(string codigo)
  {
   return m_axDltIdAx.DLTRegisterServer(codigo);
  }
 }
}
