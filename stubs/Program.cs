// Starts the stand-ins that VigiaKhipu talks to on this machine (see README): the SQL Server
// stand-in on 127.0.0.1:14330, backed by PostgreSQL on 127.0.0.1:5432.
new Thread(new SqlServerStandIn(14330, "Host=127.0.0.1;Port=5432").Run).Start();
