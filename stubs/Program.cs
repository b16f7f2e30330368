// Starts one of the stand-ins that VigiaKhipu talks to on this machine (see README):
//   sqlserver    SQL Server on 127.0.0.1:14330, backed by PostgreSQL on 127.0.0.1:5432
//   movimientos  the movements web service on 127.0.0.1:5080
if (args.FirstOrDefault() == "movimientos")
{
    new MovimientosStandIn(5080).Run();
}
else
{
    new SqlServerStandIn(14330, "Host=127.0.0.1;Port=5432").Run();
}
