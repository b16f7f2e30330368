using Npgsql;

namespace VigiaKhipu.Tests
{
    /// <summary>
    /// Direct access to the PostgreSQL database behind the SQL Server stand-in, to prepare rows
    /// and to check what the program stored.
    /// </summary>
    static class Bd
    {
        static NpgsqlCommand Comando(NpgsqlConnection conexion, string sql, object[] valores)
        {
            NpgsqlCommand comando = new NpgsqlCommand(sql, conexion);
            foreach (object valor in valores) comando.Parameters.AddWithValue(valor);
            return comando;
        }

        static NpgsqlConnection Abrir()
        {
            NpgsqlConnection conexion = new NpgsqlConnection($"Host=127.0.0.1;Username={Config.ConfiguracionGlobal.usuario};Password={Config.ConfiguracionGlobal.contraseña};Database={Config.ConfiguracionGlobal.bd}");
            conexion.Open();
            return conexion;
        }

        /// <summary>Runs the statement with $1, $2... bound to the values.</summary>
        public static void Ejecutar(string sql, params object[] valores)
        {
            using (NpgsqlConnection conexion = Abrir())
            using (NpgsqlCommand comando = Comando(conexion, sql, valores))
            {
                comando.ExecuteNonQuery();
            }
        }

        public static object Escalar(string sql, params object[] valores)
        {
            using (NpgsqlConnection conexion = Abrir())
            using (NpgsqlCommand comando = Comando(conexion, sql, valores))
            {
                return comando.ExecuteScalar();
            }
        }

        /// <summary>Adds a subscription of the instance straight to the table.</summary>
        public static void Suscripcion(int instancia, string rut, int dia, string hora, string cuenta, string metodo)
        {
            Ejecutar("INSERT INTO KhipuConfiguracion (RutEmpresa, Instancia, Dia, Horas, OnDemant, Habilitado, Currency, BookingDateStart, BookingDateEnd, Cuenta, Metodo) VALUES ($1, $2, $3, $4, false, true, 'CLP', '2024-01', '2024-02', $5, $6)",
                rut, instancia, dia, hora, cuenta, metodo);
        }
    }
}
