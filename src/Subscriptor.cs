namespace VigiaKhipu
{
    /// <summary>
    /// One subscription row of the Configuraciones grid, as it is sent to sp_KhipuConfiguracionUpsert.
    /// </summary>
    public class Subscriptor
    {
        public int Id { get; set; }
        public string RutEmpresa { get; set; }
        public int Dia { get; set; }
        public string Hora { get; set; }
        public int Semanal { get; set; }
        public int OnDemant { get; set; }
        public int Habilitado { get; set; }
        public string Currency { get; set; }
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public string Cuenta { get; set; }
        public string Metodo { get; set; }
    }
}
