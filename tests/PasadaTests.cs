/*
 * Runs one real minute pass of the monitor, once, and lets each PasadaTests test check a different
 * part of what the pass left behind. The Pasada constructor clears instance 2 and the movement
 * rows of two ruts. It then seeds six subscriptions due in the next minute, each with an
 * AES-encrypted account link. Two cases differ on purpose: account 704 has no currency and account
 * 706 has no link. The constructor then starts the form, waits for six result lines in the log and
 * stops it. It keeps the log text, the lines appended to stubs/movimientos.log during the pass,
 * and three movement counts. xUnit builds the fixture once for the whole class, so the slow pass
 * is not repeated for each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VigiaKhipu.Tests
{
    /// <summary>
    /// One minute pass of the running monitor against both stand-ins, with six subscriptions due
    /// in it; the tests of the jobs it runs read what it left.
    /// </summary>
    public class Pasada
    {
        /// <summary>
        /// The instance the pass runs; it also appears in the expected log lines.
        /// </summary>
        public const int Instancia = 2;
        public readonly string Log;
        /// <summary>
        /// Request lines written during the pass. Each one holds the method, its parameters, then
        /// "-&gt;" and the status code.
        /// </summary>
        public readonly string[] Peticiones;
        public readonly long MovimientosDelPeriodo, MovimientosFueraDelPeriodo, MovimientosSinEnlace;

        /// <summary>
        /// Encrypts with AES, using the key read as base64 from the Encripter section. The result
        /// is the generated IV followed by the ciphertext, all base64. The requests show
        /// AccountLink=enlace-701, so the program decrypts these values.
        /// </summary>
        static string Cifrar(string texto)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Convert.FromBase64String(Config.ReadValue("Encripter", "clave"));
                using (ICryptoTransform cifrador = aes.CreateEncryptor())
                {
                    byte[] datos = Encoding.UTF8.GetBytes(texto);
                    return Convert.ToBase64String(aes.IV.Concat(cifrador.TransformFinalBlock(datos, 0, datos.Length)).ToArray());
                }
            }
        }

        /// <summary>
        /// Walks up from the test binaries to the first folder that contains stubs/movimientos.log.
        /// </summary>
        static string RegistroDelServicio()
        {
            DirectoryInfo carpeta = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(carpeta.FullName, "stubs", "movimientos.log"))) carpeta = carpeta.Parent;
            return Path.Combine(carpeta.FullName, "stubs", "movimientos.log");
        }

        public Pasada()
        {
            // From second 50 on, it sleeps into the next minute so the seeding ends before the
            // target minute starts. For example, at second 55 it sleeps 6 s and wakes at second 1.
            if (DateTime.Now.Second >= 50) Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            DateTime minuto = DateTime.Now.AddMinutes(1);
            // Monday is 1 and Sunday is 7: Saturday's DayOfWeek 6 gives (6+6)%7+1 = 6.
            int dia = ((int)minuto.DayOfWeek + 6) % 7 + 1;

            Bd.Ejecutar("DELETE FROM KhipuConfiguracion WHERE Instancia = $1", Instancia);
            Bd.Ejecutar("DELETE FROM KhipuEstadoVigia WHERE Instancia = $1", Instancia);
            // Movement rows keep the rut as digits only. These two values match 12.345.678-5 and
            // 44.444.444-4.
            Bd.Ejecutar("DELETE FROM KhipuMovimientos WHERE RutEmpresa IN ('123456785', '444444444')");
            foreach (var (rut, cuenta, metodo) in new[] {
                ("12.345.678-5", "701", "KhipuChileBookedRangeTransactions"),
                ("11.111.111-1", "702", "KhipuSantanderPendingCurrentBalances"),
                ("22.222.222-2", "703", "KhipuScotiabankPendingCurrentTransactions"),
                ("33.333.333-3", "704", "KhipuChilePendingCurrentDayBalances"),
                ("1.234.567-4", "705", "KhipuInternacionalPendingCurrentTransactions"),
                ("44.444.444-4", "706", "KhipuChileBookedRangeTransactions") })
            {
                // All six subscriptions are due in the same minute, so one pass handles them all.
                // Each old link row is replaced with the encrypted text enlace-<account>.
                Bd.Suscripcion(Instancia, rut, dia, minuto.ToString("HH:mm:00"), cuenta, metodo);
                Bd.Ejecutar("DELETE FROM KhipuAccountLink WHERE RutEmpresa = $1", rut);
                Bd.Ejecutar("INSERT INTO KhipuAccountLink (RutEmpresa, Cuenta, Account) VALUES ($1, $2, $3)", rut, cuenta, Cifrar("enlace-" + cuenta));
            }
            // Without a currency the service refuses the balances of account 704.
            Bd.Ejecutar("UPDATE KhipuConfiguracion SET Currency = '' WHERE Instancia = $1 AND Cuenta = '704'", Instancia);
            // Account 706 has no link, and its stored movements of the period stay.
            Bd.Ejecutar("DELETE FROM KhipuAccountLink WHERE RutEmpresa = '44.444.444-4'");
            Bd.Ejecutar("INSERT INTO KhipuMovimientos (RutEmpresa, Cuenta, Metodo, Fecha, Monto) VALUES ('444444444', '706', 'KhipuChileBookedRangeTransactions', '2024-01-15', 300)");
            // The subscriptions book 2024-01 to 2024-02. The 2024-02-29 movement is inside that
            // period and the pass deletes it; the 2024-03-01 movement is outside and stays. With
            // the 706 row, the counts come to (0, 1, 1).
            Bd.Ejecutar("INSERT INTO KhipuMovimientos (RutEmpresa, Cuenta, Metodo, Fecha, Monto) VALUES ('123456785', '701', 'KhipuChileBookedRangeTransactions', $1, 100), ('123456785', '701', 'KhipuChileBookedRangeTransactions', $2, 200)",
                new DateTime(2024, 2, 29), new DateTime(2024, 3, 1));
            new Config().WriteValue("Instancias", "instancia", Instancia.ToString());
            string registro = RegistroDelServicio();
            // Only lines written after this count belong to the pass.
            int lineasPrevias = File.ReadAllLines(registro).Length;

            string log = null;
            Ui.ConVigia(vigia =>
            {
                Button iniciar = Ui.Campo<Button>(vigia, "btnPrinIniciar");
                RichTextBox texto = Ui.Campo<RichTextBox>(vigia, "rtbPrinLog");
                iniciar.PerformClick();
                // The pass starts in the next minute, so the wait allows up to 130 s for six
                // result lines, success or error.
                Ui.Esperar(() => Regex.Matches(texto.Text, "Consulta a khipu exitosa|Error al consultar a khipu").Count >= 6, 130);
                log = texto.Text;
                // The second click stops the monitor; the button returns to Iniciar once the
                // worker ends.
                iniciar.PerformClick();
                Ui.Esperar(() => iniciar.Text == "Iniciar", 125);
            });
            Log = log;
            Peticiones = File.ReadAllLines(registro).Skip(lineasPrevias).ToArray();
            MovimientosDelPeriodo = (long)Bd.Escalar("SELECT count(*) FROM KhipuMovimientos WHERE RutEmpresa = '123456785' AND Fecha < '2024-03-01'");
            MovimientosFueraDelPeriodo = (long)Bd.Escalar("SELECT count(*) FROM KhipuMovimientos WHERE RutEmpresa = '123456785' AND Fecha >= '2024-03-01'");
            MovimientosSinEnlace = (long)Bd.Escalar("SELECT count(*) FROM KhipuMovimientos WHERE RutEmpresa = '444444444'");
        }
    }

    /// <summary>
    /// Every test reads the one shared Pasada; none of them runs the monitor itself.
    /// </summary>
    public class PasadaTests : IClassFixture<Pasada>
    {
        readonly Pasada pasada;

        public PasadaTests(Pasada pasada) => this.pasada = pasada;

        [Fact]
        public void IniciarCorreLaPasadaYRegistraCadaCuenta()
        {
            Assert.Contains("Buscando coincidencias de horario", pasada.Log);
            // These three accounts must show both the posting line and the success line, tagged
            // with the instance and the rut.
            foreach (string rut in new[] { "12.345.678-5", "11.111.111-1", "22.222.222-2" })
            {
                Assert.Contains("servicio post con el rut " + rut, pasada.Log);
                Assert.Contains($"Instancia {Pasada.Instancia} {rut} Consulta a khipu exitosa", pasada.Log);
            }
        }

        [Fact]
        public void RangoReservadoBorraElPeriodoYEnviaElEnlaceDescifrado()
        {
            // The link reaches the service decrypted, along with currency CLP and the booking
            // range seeded by Bd.Suscripcion.
            Assert.Contains("KhipuChileBookedRangeTransactions AccountLink=enlace-701 AccountNumber=701 Currency=CLP RutEmpresa=12.345.678-5 BookingDateStart=2024-01 BookingDateEnd=2024-02 -> 200", pasada.Peticiones);
            Assert.Equal((0, 1, 1), (pasada.MovimientosDelPeriodo, pasada.MovimientosFueraDelPeriodo, pasada.MovimientosSinEnlace));
        }

        [Fact]
        public void SaldosPendientesEnviaSuPeticion()
        {
            Assert.Contains("KhipuSantanderPendingCurrentBalances AccountLink=enlace-702 AccountNumber=702 RutEmpresa=11.111.111-1 -> 200", pasada.Peticiones);
        }

        [Fact]
        public void TransaccionesPendientesEnviaSuPeticion()
        {
            Assert.Contains("KhipuScotiabankPendingCurrentTransactions AccountLink=enlace-703 AccountNumber=703 RutEmpresa=22.222.222-2 -> 200", pasada.Peticiones);
            Assert.Contains("KhipuInternacionalPendingCurrentTransactions AccountLink=enlace-705 AccountNumber=705 RutEmpresa=1.234.567-4 -> 200", pasada.Peticiones);
        }

        [Fact]
        public void UnaRespuestaSinOkSeRegistraComoError()
        {
            // With an empty currency the service answers 400. The form logs that as an error and
            // never as a success.
            Assert.Contains("KhipuChilePendingCurrentDayBalances AccountLink=enlace-704 AccountNumber=704 Currency= RutEmpresa=33.333.333-3 -> 400", pasada.Peticiones);
            Assert.Contains($"Instancia {Pasada.Instancia} 33.333.333-3 Error al consultar a khipu", pasada.Log);
            Assert.DoesNotContain("33.333.333-3 Consulta a khipu exitosa", pasada.Log);
        }
    }
}
