using Microsoft.AspNetCore.Mvc;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading.Tasks;
using static VigiaKhipu.Config;

namespace VigiaKhipu
{
    /// <summary>
    /// Each method looks up the account link for the given company and account, decrypts it, and
    /// posts it with the account data to one endpoint of the movements service. Each returns the
    /// service's answer, or a text starting with "Error" when the call did not succeed, and is
    /// called synchronously, so the caller waits for the HTTP round trip.
    /// </summary>
    public class MetodosKhipu
    {
        private Conexion conexion = new Conexion();

        // metodo para obtener los movimientos de bci personal


        public string ObtenerBookedRangeTransactionsPersonal(string rutEmpresa, string cuenta, string bookingDateStart, string bookingDateEnd)
        {
            Conexion conexion = new Conexion();
            // Unlike the other methods, this one uses a local Conexion instead of the class field.
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
                    // Rows[0] assumes the procedure returns at least one row for this company and
                    // account; with no row this throws and no request is sent. Only the first
                    // row's ACCOUNT column is used.
                    object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
                    // The stored value is encrypted, and the decrypted link is what goes in the
                    // body as accountlink.
                    string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuBciBookedRangeTransactionsPersonal");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""rutempresa"":""{rutEmpresa}"",
                                    ""accountlink"":""{idContraseña}"",
                                    ""accountnumber"":""{cuenta}"",
                                    ""bookingdatestart"":""{bookingDateStart}"",
                                    ""bookingdateend"":""{bookingDateEnd}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);

            // Task.FromResult yields a task that has already completed, so IsFaulted is false. The
            // error branch is taken when the service answered with an error status or could not be
            // reached, and the IsCompleted branch otherwise.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Meteodo para descargar los movimientos de khipu chile ------------

        public string ObtenerBookedRangeTransactionsChile(string rutEmpresa, string cuenta, string currency, string bookingDateStart, string bookingDateEnd, string metodo)
        {
            // Strips dots and dashes from the company RUT, for example "76.123.456-7" becomes
            // "761234567". Only the deletion procedure gets this form; the link lookup and the
            // request body still use rutEmpresa as received.
            string rut = rutEmpresa.Replace(".", string.Empty).Replace("-", string.Empty);

            // Parsing with "yyyy-MM" gives the first day of the month at midnight, so "2024-01"
            // becomes 2024-01-01. Any other format, such as "2024-01-15", makes ParseExact throw
            // before anything is deleted.
            DateTime FechaInicialDal = DateTime.ParseExact(bookingDateStart, "yyyy-MM", CultureInfo.InvariantCulture);
            DateTime FechaFinalDal = DateTime.ParseExact(bookingDateEnd, "yyyy-MM", CultureInfo.InvariantCulture);

            // Moving to the first day of the next month and then back one day gives the last day
            // of the end month, leap years included. For example "2024-02" becomes 2024-03-01,
            // then 2024-02-29.
            FechaFinalDal = FechaFinalDal.AddMonths(1);
            DateTime FechaFinal = FechaFinalDal.AddDays(-1);

            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] assumes a link row exists for this company and account. If none exists, this
            // throws before the period's records are deleted below.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // eliminamos las transacciones del mes a buscar para no duplicar registro
            conexion.ObtenerDataTable("sp_KhipuEliminarRegistros", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rut),
                    new SqlParameter("@Cuenta", cuenta),
                    new SqlParameter("@metodo", metodo),
                    new SqlParameter("@FechaInicial", FechaInicialDal),
                    new SqlParameter("@FechaFinal", FechaFinal)
                }, CommandType.StoredProcedure);


            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuChileBookedRangeTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""Currency"":""{currency}"",
                                    ""RutEmpresa"":""{rutEmpresa}"",
                                    ""BookingDateStart"":""{bookingDateStart}"",
                                    ""BookingDateEnd"":""{bookingDateEnd}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);

            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Saldos Pendientes del dia actual Khipu Chile

        public string ObtenerKhipuChilePendingCurrentDayBalances(string rutEmpresa, string cuenta, string currency)
        {
            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuChilePendingCurrentDayBalances");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""Currency"":""{currency}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);

            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Transacciones Pendientes del dia actual Khipu Chile

        public string ObtenerPendingCurrentTrasactionChile(string rutEmpresa, string cuenta, string currency)
        {
            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuChilePendingCurrentTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""Currency"":""{currency}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);

            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }




        // Metodo para descargar los movimientos de khipu santander

        public string ObtenerBookedRangeTransactionsSantander(string rutEmpresa, string cuenta, string bookingDateStart, string bookingDateEnd, string metodo)
        {
            string rut = rutEmpresa.Replace(".", string.Empty).Replace("-", string.Empty);

            // With "yyyy-MM", the start becomes the first day of that month, for example "2023-11"
            // becomes 2023-11-01.
            DateTime FechaInicialDal = DateTime.ParseExact(bookingDateStart, "yyyy-MM", CultureInfo.InvariantCulture);
            DateTime FechaFinalDal = DateTime.ParseExact(bookingDateEnd, "yyyy-MM", CultureInfo.InvariantCulture);

            // First day of the next month minus one day gives the last day of the end month. For
            // example "2023-12" becomes 2023-12-31.
            FechaFinalDal = FechaFinalDal.AddMonths(1);
            DateTime FechaFinal = FechaFinalDal.AddDays(-1);

            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row. If none exists, this throws before the deletion below
            // runs.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // eliminamos las transacciones del mes a buscar para no duplicar registro
            conexion.ObtenerDataTable("sp_KhipuEliminarRegistros", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rut),
                    new SqlParameter("@Cuenta", cuenta),
                    new SqlParameter("@metodo", metodo),
                    new SqlParameter("@FechaInicial", FechaInicialDal),
                    new SqlParameter("@FechaFinal", FechaFinal)
                }, CommandType.StoredProcedure);

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuSantanderBookedRangeTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}"",
                                    ""BookingDateStart"":""{bookingDateStart}"",
                                    ""BookingDateEnd"":""{bookingDateEnd}""
                                }}"
    , ParameterType.RequestBody);
          

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);
            

            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Saldos Pendientes del dia actual Khipu Santander

        public string ObtenerKhipuPendingCurrentBalancesSantander(string rutEmpresa, string cuenta)
        {
            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuSantanderPendingCurrentBalances");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);

            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Transacciones Pendientes del dia actual Khipu Santander

        public string ObtenerPendingCurrentTrasactionSantander(string rutEmpresa, string cuenta)
        {
            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuSantanderPendingCurrentTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);

            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Saldos Pendientes del dia actual Khipu Scotiabank
        public string ObtenerKhipuPendingCurrentBalancesScotiabank(string rutEmpresa, string cuenta)
        {

            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuScotiabankPendingCurrentBalances");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);


            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);


            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Transacciones Pendientes del dia actual Khipu Scotiabank

        public string ObtenerPendingCurrentTrasactionScotiabank(string rutEmpresa, string cuenta)
        {

            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuScotiabankPendingCurrentTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);


            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para descargar los movimientos de khipu scotiabank

        public string ObtenerBookedRangeTransactionsScotiabank(string rutEmpresa, string cuenta, string bookingDateStart, string bookingDateEnd, string metodo)
        {
            string rut = rutEmpresa.Replace(".", string.Empty).Replace("-", string.Empty);

            // With "yyyy-MM", the start becomes the first day of that month at midnight.
            DateTime FechaInicialDal = DateTime.ParseExact(bookingDateStart, "yyyy-MM", CultureInfo.InvariantCulture);
            DateTime FechaFinalDal = DateTime.ParseExact(bookingDateEnd, "yyyy-MM", CultureInfo.InvariantCulture);

            // First day of the next month minus one day gives the last day of the end month. For
            // example "2024-04" becomes 2024-04-30.
            FechaFinalDal = FechaFinalDal.AddMonths(1);
            DateTime FechaFinal = FechaFinalDal.AddDays(-1);

            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row. If none exists, this throws before the deletion below
            // runs.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // eliminamos las transacciones del mes a buscar para no duplicar registro
            conexion.ObtenerDataTable("sp_KhipuEliminarRegistros", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rut),
                    new SqlParameter("@Cuenta", cuenta),
                    new SqlParameter("@metodo", metodo),
                    new SqlParameter("@FechaInicial", FechaInicialDal),
                    new SqlParameter("@FechaFinal", FechaFinal)
                }, CommandType.StoredProcedure);

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuScotiabankBookedRangeTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}"",
                                    ""BookingDateStart"":""{bookingDateStart}"",
                                    ""BookingDateEnd"":""{bookingDateEnd}""
                                }}"
    , ParameterType.RequestBody);


            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);


            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Saldos Pendientes del dia actual Khipu Internacional

        public string ObtenerKhipuPendingCurrentBalancesInternacional(string rutEmpresa, string cuenta)
        {

            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuInternacionalPendingCurrentBalances");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);
           

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);


            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para Obtener Transacciones Pendientes del dia actual Khipu Internacional

        public string ObtenerPendingCurrentTrasactionInternacional(string rutEmpresa, string cuenta)
        {
            //desencripta El ID=Account
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row for this company and account, otherwise this throws
            // before any request is made.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuInternacionalPendingCurrentTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}""
                                }}"
    , ParameterType.RequestBody);

            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);


            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }

        // Metodo para descargar los movimientos de khipu Internacional
        public string ObtenerBookedRangeTransactionsInternacional(string rutEmpresa, string cuenta, string bookingDateStart, string bookingDateEnd, string metodo)
        {
            string rut = rutEmpresa.Replace(".", string.Empty).Replace("-", string.Empty);

            //asigna fechas
            DateTime FechaInicialDal = DateTime.ParseExact(bookingDateStart, "yyyy-MM", CultureInfo.InvariantCulture);
            // If either date is not in exact "yyyy-MM" form, this throws and nothing is deleted.
            DateTime FechaFinalDal = DateTime.ParseExact(bookingDateEnd, "yyyy-MM", CultureInfo.InvariantCulture);

            // First day of the next month minus one day gives the last day of the end month. For
            // example "2025-01" becomes 2025-01-31.
            FechaFinalDal = FechaFinalDal.AddMonths(1);
            DateTime FechaFinal = FechaFinalDal.AddDays(-1);

            // Obtenemos el linkes ------
            DataTable accountLinkJalvarix = conexion.ObtenerDataTable("sp_khipuAccountLinkSelect", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rutEmpresa),
                    new SqlParameter("@Cuenta", cuenta)
                }, CommandType.StoredProcedure);
            // Rows[0] requires a link row. If none exists, this throws before the deletion below
            // runs.
            object aContraseña = accountLinkJalvarix.Rows[0]["ACCOUNT"];
            string idContraseña = Encripter.Decrypt(Convert.ToString(aContraseña));

            // eliminamos las transacciones del mes a buscar para no duplicar registro
            conexion.ObtenerDataTable("sp_KhipuEliminarRegistros", ConfiguracionGlobal.contraseña, ConfiguracionGlobal.instancia, ConfiguracionGlobal.bd, ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    // (parametro en procedimiento almacenado) el parametro que se va a ingresar
                    new SqlParameter("@Rutempresa", rut),
                    new SqlParameter("@Cuenta", cuenta),
                    new SqlParameter("@metodo", metodo),
                    new SqlParameter("@FechaInicial", FechaInicialDal),
                    new SqlParameter("@FechaFinal", FechaFinal)
                }, CommandType.StoredProcedure);
                       

            // Url del servicio al que enviamos la consulta
            var client = new RestClient(ConfiguracionGlobal.servicio + "KhipuInternacionalBookedRangeTransactions");
            var request = new RestRequest();
            request.Method = Method.POST;

            // se le indica el tipo de contenido que enviaremos
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            // Enviamos los datos de la cuenta en el cuerpo
            request.AddParameter("application/x-www-form-urlencoded", $@"{{
                                    ""AccountLink"":""{idContraseña}"",
                                    ""AccountNumber"":""{cuenta}"",
                                    ""RutEmpresa"":""{rutEmpresa}"",
                                    ""BookingDateStart"":""{bookingDateStart}"",
                                    ""BookingDateEnd"":""{bookingDateEnd}""
                                }}"
    , ParameterType.RequestBody);
           
            //le entregamos la respuesta en la variable resource
            IRestResponse resource = client.Execute(request);


            // The task is already completed when created, so the IsCompleted branch is the one
            // taken unless the service answered with an error status or could not be reached.
            var response = Task.FromResult(new OkObjectResult(resource.Content.ToString()));

            if (response.IsFaulted || !resource.IsSuccessful)
            {
                return "Error" + resource;
            }
            else if (response.IsCompleted)
            {
                return response.Result.Value.ToString();
            }
            else
            {
                return "No se pudo ejecutar la accion debido a un error";
            }
        }
    }
}
