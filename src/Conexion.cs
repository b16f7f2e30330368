using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace VigiaKhipu
{
    /// <summary>
    /// Runs a stored procedure or a text query on the SQL Server named by the four connection
    /// values and returns its first result set. Each call opens and closes its own connection, so
    /// output parameters hold their values once the call returns.
    /// </summary>
    public class Conexion : IDisposable
    {
        public DataTable ObtenerDataTable(string consulta, string contraseña, string instancia, string bd, string usuario, List<SqlParameter> parametros, CommandType tipo)
        {
            using (SqlConnection conexion = new SqlConnection(CadenaConexion(contraseña, instancia, bd, usuario)))
            using (SqlCommand comando = CrearComando(consulta, conexion, parametros, tipo))
            using (SqlDataAdapter adaptador = new SqlDataAdapter(comando))
            {
                DataTable dt = new DataTable();
                adaptador.Fill(dt);
                return dt;
            }
        }

        /// <summary>
        /// Same as ObtenerDataTable, but a failure is returned as its message in Item2 (Item1 then
        /// null) instead of being thrown.
        /// </summary>
        public async Task<(DataTable, string)> ObtenerDataTableAsync(string consulta, string contraseña, string instancia, string bd, string usuario, List<SqlParameter> parametros, CommandType tipo)
        {
            try
            {
                using (SqlConnection conexion = new SqlConnection(CadenaConexion(contraseña, instancia, bd, usuario)))
                using (SqlCommand comando = CrearComando(consulta, conexion, parametros, tipo))
                {
                    await conexion.OpenAsync();
                    using (SqlDataReader lector = await comando.ExecuteReaderAsync())
                    {
                        DataTable dt = new DataTable();
                        dt.Load(lector);
                        return (dt, null);
                    }
                }
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        private static string CadenaConexion(string contraseña, string instancia, string bd, string usuario)
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = instancia,
                InitialCatalog = bd,
                UserID = usuario,
                Password = contraseña
            }.ConnectionString;
        }

        private static SqlCommand CrearComando(string consulta, SqlConnection conexion, List<SqlParameter> parametros, CommandType tipo)
        {
            SqlCommand comando = new SqlCommand(consulta, conexion) { CommandType = tipo };
            comando.Parameters.AddRange(parametros.ToArray());
            return comando;
        }

        /// <summary>
        /// Nothing is held between calls, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
