/*
 * Exercises the Configuraciones tab and the start/stop state through the real form, seeding and
 * checking tables directly with Bd. Each test works on its own instance number, and
 * AbrirConfiguraciones first deletes that instance's configuration rows, so leftovers from earlier
 * runs never show up. Grid cells are reached by designer field name through Ui.Campo, message
 * boxes are read and answered by Ui.Responder, and asynchronous work is awaited with Ui.Esperar,
 * which keeps pumping the message loop. Rows are always seeded before ElegirInstancia, because
 * choosing the instance is what fills the grid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VigiaKhipu.Tests
{
    /// <summary>
    /// The database jobs, through the real form and Conexion against the SQL Server stand-in
    /// (started by stubs/start.sh).
    /// </summary>
    public class BaseDatosTests
    {
        /// <summary>
        /// Looks the private grid field up again on every call, so it also works after the form
        /// reloads the grid.
        /// </summary>
        static DataGridView Grilla(Vigia vigia) => Ui.Campo<DataGridView>(vigia, "dgvConfSusc");

        /// <summary>
        /// Deletes the instance's saved subscriptions, then switches to the second tab, so each
        /// test starts with no rows for its instance.
        /// </summary>
        static void AbrirConfiguraciones(Vigia vigia, int instancia)
        {
            Bd.Ejecutar("DELETE FROM KhipuConfiguracion WHERE Instancia = $1", instancia);
            Ui.Campo<TabControl>(vigia, "tcPrincipal").SelectedIndex = 1;
        }

        /// <summary>
        /// The combo holds the instances as strings, so the item is chosen by its text; the
        /// selection makes the form load that instance's rows.
        /// </summary>
        static void ElegirInstancia(Vigia vigia, int instancia)
        {
            Ui.Campo<ComboBox>(vigia, "cmbConfInstancias").SelectedItem = instancia.ToString();
        }

        /// <summary>
        /// Rows are counted from 0, and the new-row line is counted too, as the last row.
        /// </summary>
        static object Celda(Vigia vigia, int fila, string columna) => Grilla(vigia).Rows[fila].Cells[columna].Value;

        [Fact]
        public void LaPestanaConfiguracionesLlenaSusListas()
        {
            Ui.ConVigia(vigia =>
            {
                // Instance 9 has no rows, so only the item lists of the combo-box columns are
                // checked.
                AbrirConfiguraciones(vigia, 9);
                string[] Items(string columna) => ((DataGridViewComboBoxColumn)Grilla(vigia).Columns[columna]).Items.Cast<string>().ToArray();
                Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7" }, Items("dgvConfSuscDia"));
                // One entry for each minute of the day: 24 × 60 = 1440, written as HH:mm:00, for
                // example 14:35:00.
                Assert.Equal(1440, Items("dgvConfSuscHora").Length);
                Assert.Contains("14:35:00", Items("dgvConfSuscHora"));
                // The list is sorted before comparing, so only the set of currencies is pinned,
                // not the order the form adds them in.
                Assert.Equal(new[] { "CLP", "EUR", "USD" }, Items("dgvConfSuscCmbCurrency").OrderBy(c => c));
                Assert.Equal(new[] { "SI", "NO" }, Items("dgvConfSuscOnDemant"));
                Assert.Equal(new[] { "SI", "NO" }, Items("dgvConfSuscHabilitado"));
                Assert.Equal(new[] { "SI", "NO" }, Items("dgvConfSuscSemanal"));
                Assert.Equal(13, Items("dgvConfSuscMetodo").Length);
                Assert.Contains("KhipuChileBookedRangeTransactions", Items("dgvConfSuscMetodo"));
            });
        }

        [Fact]
        public void ElegirInstanciaCargaSusFilasYCalculaSemanal()
        {
            Ui.ConVigia(vigia =>
            {
                AbrirConfiguraciones(vigia, 8);
                // Seven rows with the same account and hour, one for each day from 1 to 7, plus
                // one row for account 222 on day 3 only.
                for (int dia = 1; dia <= 7; dia++) Bd.Suscripcion(8, "12.345.678-5", dia, "09:00:00", "111", "KhipuChilePendingCurrentTransactions");
                Bd.Suscripcion(8, "12.345.678-5", 3, "10:30:00", "222", "KhipuChilePendingCurrentTransactions");
                ElegirInstancia(vigia, 8);

                Assert.Equal(9, Grilla(vigia).Rows.Count); // eight rows and the new-row line
                // Row 0 is one of the seven rows for account 111. Semanal shows SI because that
                // account runs every day, and the stored OnDemant=false and Habilitado=true show
                // as NO and SI.
                Assert.Equal(("111", "SI", "09:00:00", "NO", "SI"), ((string)Celda(vigia, 0, "dgvConfSuscCuenta"), Celda(vigia, 0, "dgvConfSuscSemanal"),
                    Celda(vigia, 0, "dgvConfSuscHora"), Celda(vigia, 0, "dgvConfSuscOnDemant"), Celda(vigia, 0, "dgvConfSuscHabilitado")));
                // Row 7 is the last row seeded, so the grid keeps insertion order. A single day
                // gives Semanal NO and keeps its own Dia.
                Assert.Equal(("222", "NO", "3"), ((string)Celda(vigia, 7, "dgvConfSuscCuenta"), Celda(vigia, 7, "dgvConfSuscSemanal"), Celda(vigia, 7, "dgvConfSuscDia")));
            });
        }

        /// <summary>
        /// Types a whole row by column position, starting at 1 so the id column stays empty. The
        /// array order has to match the grid's column order. If the target is the new-row line,
        /// Rows.Add first puts a real row at that index.
        /// </summary>
        static void LlenarFila(Vigia vigia, int fila, string rut, string cuenta, string semanal)
        {
            DataGridView grilla = Grilla(vigia);
            if (grilla.Rows[fila].IsNewRow) grilla.Rows.Add();
            object[] valores = { null, rut, "2", "08:15:00", semanal, "NO", "SI", "USD", "2024-03", "2024-04", cuenta, "KhipuChileBookedRangeTransactions" };
            for (int i = 1; i < valores.Length; i++) grilla.Rows[fila].Cells[i].Value = valores[i];
        }

        /// <summary>
        /// PostgreSQL returns count(*) as bigint, which is why the result is cast to long.
        /// </summary>
        static long Filas(int instancia) => (long)Bd.Escalar("SELECT count(*) FROM KhipuConfiguracion WHERE Instancia = $1", instancia);

        [Fact]
        public void GuardarInsertaActualizaYGuardaSemanalComoSieteFilas()
        {
            Ui.ConVigia(vigia =>
            {
                // The stored instance is cleared so that the later validaConfExits check shows the
                // save wrote instance 7 back.
                new Config().WriteValue("Instancias", "instancia", "");
                AbrirConfiguraciones(vigia, 7);
                ElegirInstancia(vigia, 7);
                Button guardar = Ui.Campo<Button>(vigia, "btnConfGuar");
                // Row 0 is still the new-row line here.
                Grilla(vigia).CurrentCell = Grilla(vigia).Rows[0].Cells["dgvConfSuscDia"];
                Assert.True(Grilla(vigia).BeginEdit(false)); // the user can pick the day of a new row
                Grilla(vigia).CancelEdit();

                LlenarFila(vigia, 0, "12.345.678-5", "333", "NO");
                // A valid save must show no message box at all.
                Assert.Empty(Ui.Responder(DialogResult.OK, guardar.PerformClick));
                Assert.Equal(1, Filas(7));
                Assert.Equal("7", new Config().validaConfExits());
                Assert.Contains("Se ha insertado correctamente el registro", Ui.Campo<RichTextBox>(vigia, "rtbPrinLog").Text);
                // The id that the insert gave the row is kept, to check that the next save updates
                // the same record.
                int id = (int)Celda(vigia, 0, "dgvConfSuscId");

                Grilla(vigia).Rows[0].Cells["dgvConfSuscHora"].Value = "17:45:00";
                // The row now has an id, so saving must update it: the count stays at 1.
                guardar.PerformClick();
                Assert.Equal("17:45:00", Bd.Escalar("SELECT Horas FROM KhipuConfiguracion WHERE id = $1", id));
                Assert.Equal(1, Filas(7));

                // Turning Semanal on replaces the saved row with seven rows, days 1 to 7. The grid
                // then holds those seven plus the new-row line, which gives 8.
                Grilla(vigia).Rows[0].Cells["dgvConfSuscSemanal"].Value = "SI";
                guardar.PerformClick();
                Assert.Equal(7, Filas(7));
                Assert.Equal(8, Grilla(vigia).Rows.Count);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, Enumerable.Range(0, 7).Select(f => int.Parse((string)Celda(vigia, f, "dgvConfSuscDia"))).OrderBy(d => d));
            });
        }

        [Fact]
        public void GuardarRechazaRutInvalidoYCuentaVacia()
        {
            Ui.ConVigia(vigia =>
            {
                AbrirConfiguraciones(vigia, 7);
                ElegirInstancia(vigia, 7);
                Button guardar = Ui.Campo<Button>(vigia, "btnConfGuar");

                // Check digit 6 instead of 5 breaks the rut rule. The message counts rows from 1.
                LlenarFila(vigia, 0, "12.345.678-6", "333", "NO");
                Assert.Equal(new[] { "El campo RutEmpresa en la fila 1 el rut debe ser valido." }, Ui.Responder(DialogResult.OK, guardar.PerformClick));

                // With the rut corrected and the account emptied, the next rule fails. Neither
                // attempt stores a row.
                LlenarFila(vigia, 0, "12.345.678-5", "", "NO");
                Assert.Equal(new[] { "El campo Cuenta en la fila 1 no puede estar vacío." }, Ui.Responder(DialogResult.OK, guardar.PerformClick));
                Assert.Equal(0, Filas(7));
            });
        }

        [Fact]
        public void LaTeclaSuprimirBorraLaFilaDeLaGrillaYDeLaBase()
        {
            Ui.ConVigia(vigia =>
            {
                AbrirConfiguraciones(vigia, 6);
                Bd.Suscripcion(6, "12.345.678-5", 1, "09:00:00", "444", "KhipuChilePendingCurrentTransactions");
                Bd.Suscripcion(6, "12.345.678-5", 2, "09:00:00", "555", "KhipuChilePendingCurrentTransactions");
                ElegirInstancia(vigia, 6);
                DataGridView grilla = Grilla(vigia);
                grilla.ClearSelection();
                // Delete acts on the selected row, so only row 0 (account 444) is selected.
                grilla.Rows[0].Selected = true;

                // OnKeyDown is protected, so reflection calls it to send the Delete key into the
                // grid's own handler.
                Action suprimir = () => grilla.GetType().GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(grilla, new object[] { new KeyEventArgs(Keys.Delete) });
                var textos = Ui.Responder(DialogResult.Yes, suprimir);

                Assert.Equal(new[] { "¿Está seguro que desea borrar la línea seleccionada?" }, textos);
                // Answering Yes removes 444 from both the grid and the table, so 555 moves to row
                // 0.
                Assert.Equal("555", Celda(vigia, 0, "dgvConfSuscCuenta"));
                Assert.Equal("555", Bd.Escalar("SELECT string_agg(Cuenta, ',') FROM KhipuConfiguracion WHERE Instancia = 6"));

                // A row typed in and not saved yet has no id; it leaves the grid only.
                LlenarFila(vigia, 1, "12.345.678-5", "777", "NO");
                grilla.ClearSelection();
                // Row 1 is the typed row 777. It has no id, so deleting it must leave the table as
                // it was.
                grilla.Rows[1].Selected = true;
                Ui.Responder(DialogResult.Yes, suprimir);
                Assert.Equal(new[] { "555" }, grilla.Rows.Cast<DataGridViewRow>().Where(f => !f.IsNewRow).Select(f => f.Cells["dgvConfSuscCuenta"].Value));
                Assert.Equal("555", Bd.Escalar("SELECT string_agg(Cuenta, ',') FROM KhipuConfiguracion WHERE Instancia = 6"));
            });
        }
    
        [Fact]
        public void LimpiarEIrAPrincipal()
        {
            Ui.ConVigia(vigia =>
            {
                AbrirConfiguraciones(vigia, 4);
                Bd.Suscripcion(4, "12.345.678-5", 1, "09:00:00", "666", "KhipuChilePendingCurrentTransactions");
                ElegirInstancia(vigia, 4);
                // One seeded row plus the new-row line.
                Assert.Equal(2, Grilla(vigia).Rows.Count);

                // Limpiar clears the instance choice and empties the grid down to the new-row
                // line.
                Ui.Campo<Button>(vigia, "BtnLimpiar").PerformClick();
                Assert.Equal(-1, Ui.Campo<ComboBox>(vigia, "cmbConfInstancias").SelectedIndex);
                Assert.True(Grilla(vigia).Rows.Cast<DataGridViewRow>().All(f => f.IsNewRow));

                ElegirInstancia(vigia, 4);
                // Salir goes back to the first tab, clears the instance and resizes the form to
                // 861×601.
                Ui.Campo<Button>(vigia, "btnConfSalir").PerformClick();
                Assert.Equal(0, Ui.Campo<TabControl>(vigia, "tcPrincipal").SelectedIndex);
                Assert.Equal(-1, Ui.Campo<ComboBox>(vigia, "cmbConfInstancias").SelectedIndex);
                Assert.Equal(new System.Drawing.Size(861, 601), vigia.Size);
            });
        }

        /// <summary>
        /// Reads the in-use flag that the form keeps for each instance in KhipuEstadoVigia.
        /// </summary>
        static object Estado(int instancia) => Bd.Escalar("SELECT EstadoVigia FROM KhipuEstadoVigia WHERE Instancia = $1", instancia);

        [Fact]
        public void IniciarMarcaLaInstanciaEnUsoRechazaOtroInicioYDetenerLaLibera()
        {
            // Clears the state and subscriptions of instance 5 and points the program's config at
            // 5, since Iniciar starts the instance stored there.
            Bd.Ejecutar("DELETE FROM KhipuEstadoVigia WHERE Instancia = 5");
            Bd.Ejecutar("DELETE FROM KhipuConfiguracion WHERE Instancia = 5");
            new Config().WriteValue("Instancias", "instancia", "5");
            // The stop is seen while the next pass goes through an account due in it.
            if (DateTime.Now.Second >= 50) Thread.Sleep((61 - DateTime.Now.Second) * 1000);
            DateTime minuto = DateTime.Now.AddMinutes(1);
            // The day number maps Monday to 1 through Sunday to 7. Sunday's DayOfWeek is 0, which
            // gives (0+6)%7+1 = 7.
            Bd.Suscripcion(5, "12.345.678-5", ((int)minuto.DayOfWeek + 6) % 7 + 1, minuto.ToString("HH:mm:00"), "801", "KhipuChilePendingCurrentTransactions");
            Ui.ConVigia(vigia =>
            {
                Button iniciar = Ui.Campo<Button>(vigia, "btnPrinIniciar");
                bool fueraDelHiloUi = false;
                // Records whether any button text change happens off the UI thread. The last
                // assertion requires that it never does.
                iniciar.TextChanged += (s, e) => fueraDelHiloUi |= iniciar.InvokeRequired;
                iniciar.PerformClick();
                Assert.True(Ui.Esperar(() => iniciar.Text == "Detener"));
                Assert.Equal(1, Estado(5));

                // This second form runs inline on the same UI thread. It tries to start instance 5
                // while the first form holds it.
                Ui.ConVigia(otro =>
                {
                    Button otroIniciar = Ui.Campo<Button>(otro, "btnPrinIniciar");
                    // Pumping for two seconds gives the asynchronous refusal time to open its box
                    // and be answered.
                    var textos = Ui.Responder(DialogResult.OK, () => { otroIniciar.PerformClick(); Ui.Esperar(() => false, 2); });
                    Assert.Equal(new[] { "El vigia ya se encuentra en uso" }, textos);
                    Assert.Equal("Iniciar", otroIniciar.Text);
                });

                // Stopping frees the instance at once (0), while the button shows Deteniendo until
                // the worker ends.
                iniciar.PerformClick();
                Assert.True(Ui.Esperar(() => iniciar.Text == "Deteniendo"));
                Assert.Equal(0, Estado(5));
                // A click while stopping changes nothing: the state stays 0 and the text stays
                // Deteniendo.
                iniciar.PerformClick();
                Ui.Esperar(() => false, 2);
                Assert.Equal(0, Estado(5));
                Assert.Equal("Deteniendo", iniciar.Text);
                Assert.True(Ui.Esperar(() => iniciar.Text == "Iniciar", 125)); // the worker sees the stop at its next pass
                // The worker itself must have finished, not only the button text.
                Assert.True(Ui.Esperar(() => !Ui.Campo<BackgroundWorker>(vigia, "_backgroundWorker").IsBusy, 5));
                Assert.False(fueraDelHiloUi);
            });
        }

        [Fact]
        public void ConsultaEstadoDaNullCuandoLaBaseFalla()
        {
            string bd = Config.ConfiguracionGlobal.bd;
            // A database name that does not exist. The finally block restores the real one even if
            // an assertion fails, so later tests still connect.
            Config.ConfiguracionGlobal.bd = "no_existe";
            try
            {
                Ui.ConVigia(vigia =>
                {
                    // ConsultaEstado returns a task. When the connection fails, the task completes
                    // with null instead of faulting.
                    var consulta = vigia.ConsultaEstado(0);
                    Assert.True(Ui.Esperar(() => consulta.IsCompleted, 30));
                    Assert.Null(consulta.Result);
                });
            }
            finally
            {
                Config.ConfiguracionGlobal.bd = bd;
            }
        }
    }
}
