/*
 * Runs a monitoring form. Once started, a background worker wakes at each minute boundary and asks
 * the database which subscriber accounts are due for the configured instance, weekday and time.
 * For each due account it calls the matching bank-query method and logs the outcome. The start
 * button reads the instance from config, marks that instance as in use in a database state table,
 * and starts or stops the worker. The worker sends numbered progress codes, which the
 * ProgressChanged handler turns into log lines on the UI thread. The Configuraciones tab loads,
 * validates, saves and deletes subscription rows through stored procedures; the button caption
 * doubles as the run state.
 */
#region Imports

using RestSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using VigiaKhipu.Util;
#endregion

namespace VigiaKhipu

{
    public partial class Vigia : Form
    {
        #region Variables

        //Controla emesajes cargados en la configuracion cuando se carga el dataGridView
        private bool loadingData = true;

        //Inicializando variable acceso ui
        private enum EnumEstado { Normal, Configurando, Actualizando, DeteniendoActualizacion }

        //Variable de controlar para la configuracion del ui
        private EnumEstado estado = EnumEstado.Normal;

        //variable para detener la actualizacion y configuracion
        private bool detener = false;

        //variable de instancia
        string instancia = string.Empty;

        //Inicializando clase de configuraciones
        private Config config = new Config();

        //Configuracion inicial
        private string configuracion = null;


        /// <summary>
        /// Builds the designer layout and then the worker that runs the monitoring loop. Every
        /// status line the worker produces travels as a ReportProgress code, so progress reporting
        /// has to be on. Stopping goes through _cancellationTokenSource, which DoWork creates on
        /// each run.
        /// </summary>
        public Vigia()
        {
            // This must run before anything else, because the worker's handlers and every click
            // handler reach for controls that only exist after this call.
            InitializeComponent();
            // With WorkerReportsProgress false, each ReportProgress call in DoWork and in the save
            // and delete paths would throw InvalidOperationException instead of logging.
            _backgroundWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            // DoWork runs on a pool thread. Inside it, controls should only be reached through
            // Invoke or through ReportProgress, which hands the code to the handler below.
            _backgroundWorker.DoWork += BackgroundWorker_DoWork;
            // ProgressChanged is raised on the thread that called RunWorkerAsync. Here that is the
            // UI thread, because the start click makes the call, so the handler can write to the
            // log box directly.
            _backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
        }
    #endregion

        #region Pestaña Principal

    /// <summary>
    /// Toggles monitoring. The button caption is the run state: "Iniciar" means idle, "Detener"
    /// means running and "Deteniendo" means a stop is pending. Each click first needs a saved
    /// instance. It then reads and, if needed, initializes the instance's state row, and finally
    /// refuses, stops or starts depending on the caption and that state.
    /// </summary>
    private async void btnPrinIniciar_Click(object sender, EventArgs e)
        {

            // Returns the saved instance text or null. On null the user is warned and the click
            // ends before any database work.
            configuracion = config.validaConfExits();

            // A click handler already runs on the UI thread, so the else branch is the one
            // normally taken. Both branches show the same warning and reset the caption.
            if (configuracion == null)
            {
                //si es llamado desde otro formulario, hay que usar el metodo Invoke, para hacer referencia al formulario principal
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        btnPrinIniciar.Text = "Iniciar";
                        MessageBox.Show(System.DateTime.Now + " Debe seleccionar una instancia en la cual se ejecutara el sistema en el combo suscripcion de la pestaña configuracion", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }));
                }
                else
                {
                    btnPrinIniciar.Text = "Iniciar";
                    MessageBox.Show(System.DateTime.Now + " Debe seleccionar una instancia en la cual se ejecutara el sistema en el combo suscripcion de la pestaña configuracion", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }


                return;
            }



            // instancia is shared with the worker, which passes it as @Instancia, and with the
            // progress handler, which prints it in log lines. It keeps this value until the next
            // click that gets this far.
            instancia = configuracion;

            // Clicks are ignored while the caption reads "Deteniendo", before the state is read or
            // written. The worker sets it back to "Iniciar" when it sees the stop.
            if (btnPrinIniciar.Text == "Deteniendo") return;

            // Convert.ToInt32 throws FormatException if the saved instance is not an integer. The
            // combo on the configuration tab only offers 0 to 9.
            int? consultaEstadoVigia = await ConsultaEstado(Convert.ToInt32(instancia));


            // Null covers no row, a database error text and a non-integer value. All of these are
            // treated like 0: the instance is marked in use (1) before the checks below.
            if (consultaEstadoVigia is null or 0)
            {
                // Records the instance as in use the first time it is seen or when it was idle.
                // consultaEstadoVigia keeps the value read before this write, so a 0 does not trip
                // the in-use check below. For example, stored 0 → upsert writes 1 → caption is
                // "Iniciar" → the worker starts.
                UpsertEstadoVigiaInicial(1, Convert.ToInt32(instancia));
            }

            // Only a stored 1 seen while this form is idle blocks starting. While this form runs,
            // the caption reads "Detener", so the same stored 1 lets the click fall through to the
            // stop branch instead.
            if (btnPrinIniciar.Text == "Iniciar" && consultaEstadoVigia == 1)
            {
                MessageBox.Show("El vigia ya se encuentra en uso", "Alerta", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Stop branch. The worker is only asked to stop here; the caption returns to "Iniciar"
            // once DoWork reaches one of its cancellation checks.
            if (btnPrinIniciar.Text == "Detener")
            {
                // The state row is reset to 0 only when the worker is still running. A click that
                // finds the worker already finished leaves the row as it is.
                if (_backgroundWorker.IsBusy)
                {
                    // The null-conditional is needed because the token source is created inside
                    // DoWork and is null before the first run. The worker checks the token only
                    // after each minute's pass, so a stop can take up to about a minute to land.
                    _cancellationTokenSource?.Cancel();
                    // Frees the instance in the state table right away, before the worker has
                    // actually stopped. A start click from elsewhere could then see 0 while this
                    // worker is still finishing its pass.
                    UpdateEstadoVigia(0, Convert.ToInt32(instancia));
                }

                // Sets the caption to "Deteniendo" and raises detener. The early return above then
                // swallows clicks until the worker puts "Iniciar" back.
                Estado(EnumEstado.DeteniendoActualizacion);
                return;
            }


            // For Actualizando this always returns true, so the return never fires here. The
            // call's real effect is the caption change to "Detener" that the next click reads.
            if (!Estado(EnumEstado.Actualizando)) return;

            // RunWorkerAsync throws InvalidOperationException if the worker is already busy. This
            // guard covers a start click that lands while a cancelled run is still draining.
            if (!_backgroundWorker.IsBusy)
            {

                //inicia la tarea asincrona de consulta
                _backgroundWorker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Runs sp_KhipuEstadoVigiaSelect for one instance without blocking the UI thread. Returns
        /// the EstadoVigia value of the first row as an int, or null when there is no usable value.
        /// </summary>
        public async Task<int?> ConsultaEstado(int instancia)
        {
            Conexion conexion = new Conexion();
            // The result is a pair: Item1 is the table and Item2 is error text. A non-empty Item2
            // wins over any table.
            var results = await conexion.ObtenerDataTableAsync("sp_KhipuEstadoVigiaSelect",
                Config.ConfiguracionGlobal.contraseña,
                Config.ConfiguracionGlobal.instancia,
                Config.ConfiguracionGlobal.bd,
                Config.ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
         new SqlParameter("@instancia",instancia)
                },
                CommandType.StoredProcedure
                );


            // Any database error text gives null, the same as a missing row. The caller treats
            // both like state 0.
            if (!string.IsNullOrEmpty(results.Item2))
            {
                return null;
            }

            var dt = results.Item1;
            // A null table and an empty table both give null. Only the first row is ever read, so
            // extra rows for the same instance have no effect.
            if (dt == null || dt.Rows.Count == 0)
            {
                return null;
            }


            // Intentar convertir el estado a int
            if (int.TryParse(dt.Rows[0]["EstadoVigia"].ToString(), out int estado))
            {
                // For example, "1" gives 1 and "0" gives 0. DBNull turns into an empty string,
                // which fails TryParse and goes to the null branch below.
                return estado;

            }
            else
            {
                // A non-numeric value ends up the same as no row. The start click will then upsert
                // state 1 for the instance.
                return null;
            }

        }


        public bool UpdateEstadoVigia(int estado, int instancia)
        {
            Conexion conexion = new Conexion();
            // The output parameter needs Direction Output and a size; here 100 characters of
            // NVarChar are allowed. Its Value can be read only after the command has run.
            SqlParameter outputParam = new()
            {
                ParameterName = "@mensaje",
                SqlDbType = SqlDbType.NVarChar,
                Size = 100,
                Direction = ParameterDirection.Output
            };

            // This call runs synchronously, so the UI thread waits on the database while the stop
            // click is processed. The returned table is discarded.
            conexion.ObtenerDataTable("sp_KhipuActualizarEstadoVigia", Config.ConfiguracionGlobal.contraseña,
                Config.ConfiguracionGlobal.instancia,
                Config.ConfiguracionGlobal.bd,
                Config.ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
                    new SqlParameter("@estado",estado),
         new SqlParameter("@instancia",instancia),
         outputParam
                },
                CommandType.StoredProcedure
                );


            // Returns true only for the exact text "Actualizado". A DBNull output is not null, but
            // its ToString is empty, so it gives false, as does any other message.
            if (outputParam.Value != null && outputParam.Value.ToString() == "Actualizado")
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Same pattern as UpdateEstadoVigia, but through sp_KhipuEstadoVigiaUpsert. The procedure
        /// either updates the instance's row or creates it.
        /// </summary>
        public bool UpsertEstadoVigiaInicial(int estado, int instancia)
        {
            Conexion conexion = new Conexion();
            // Declared the same way as in UpdateEstadoVigia: NVarChar of size 100 with Direction
            // Output, read after the call.
            SqlParameter outputParam = new SqlParameter()
            {
                ParameterName = "@mensaje",
                SqlDbType = SqlDbType.NVarChar,
                Size = 100,
                Direction = ParameterDirection.Output
            };

            // Called from the start click on the UI thread. It blocks until the procedure returns,
            // and the returned table is not used.
            conexion.ObtenerDataTable("sp_KhipuEstadoVigiaUpsert", Config.ConfiguracionGlobal.contraseña,
                Config.ConfiguracionGlobal.instancia,
                Config.ConfiguracionGlobal.bd,
                Config.ConfiguracionGlobal.usuario, new List<SqlParameter>
                {
         new SqlParameter("@estado",estado),
         new SqlParameter("@instancia",instancia),
         outputParam
     },
                CommandType.StoredProcedure
                );


            // Both "Actualizado" and "Insertado" count as success, because an upsert may take
            // either path. Anything else, including DBNull, gives false.
            if (outputParam.Value != null && ( outputParam.Value.ToString() == "Actualizado" || outputParam.Value.ToString() == "Insertado"))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region Pestaña Configuraciones

        /// <summary>
        /// Resets the configuration tab. Moving the combo to -1 can raise its SelectedValueChanged
        /// handler, which then reloads with instance 0 because Convert.ToInt32 of a null item is 0.
        /// The grid is then emptied.
        /// </summary>
        public void limpiar()
        {

            cmbConfInstancias.SelectedIndex = -1;
            // Clears whatever the combo handler may have just loaded, so the grid ends empty
            // whatever rows instance 0 has.
            dgvConfSusc.Rows.Clear();
        }

        /// <summary>
        /// A mouse click on this button raises both MouseUp and Click, so limpiar runs twice. The
        /// second call finds nothing left to clear.
        /// </summary>
        private void BtnLimpiar_Click(object sender, EventArgs e)
        {
            limpiar();
        }

        //Para cambiar de estado

        private bool Estado(EnumEstado TipoAcceso)
        {
            // Starts false. Only the Configurando request can leave it false, and only while the
            // caption reads "Detener"; the other three states always return true.
            bool estado = false;

            //seteando control de ui en inicio
            if (TipoAcceso == EnumEstado.Normal)
            {
                // Back to idle: the caption "Iniciar" lets the next click start, and the form may
                // be closed again.
                btnPrinIniciar.Text = "Iniciar";
                detener = false;

                estado = true;
                this.estado = EnumEstado.Normal;
            }
            //configurando
            if (TipoAcceso == EnumEstado.Configurando)
            {
                // Configuration is refused while the worker runs, detected by the caption rather
                // than by the worker itself.
                if (btnPrinIniciar.Text == "Detener") { return estado; }
                this.estado = EnumEstado.Configurando;
                estado = true;
            }
            //actualizando
            if (TipoAcceso == EnumEstado.Actualizando)
            {
                // The button is enabled in case something disabled it. The caption "Detener" makes
                // the next click take the stop branch.
                btnPrinIniciar.Enabled = true;
                btnPrinIniciar.Text = "Detener";
                detener = false;
                estado = true;
                this.estado = EnumEstado.Actualizando;
            }
            if (TipoAcceso == EnumEstado.DeteniendoActualizacion)
            {
                // While the caption reads "Deteniendo", the start click returns immediately and
                // FormClosing refuses to close.
                btnPrinIniciar.Text = "Deteniendo";
                detener = true;
                estado = true;
                this.estado = EnumEstado.DeteniendoActualizacion;
            }


            // Pumps pending window messages so the new caption paints before the caller continues.
            // Queued clicks can also run here, inside this call.
            Application.DoEvents();

            // The start click reads this return value but only continues when it is true.
            return estado;
        }
        #endregion
        #region Pestaña Monitoreo
        /// <summary>
        /// Switches between a compact and a full tab area. panel13 is docked to the top and holds
        /// the tabs, while the log panel fills what is left, so a smaller panel13 gives the log
        /// more room.
        /// </summary>
        private void btnPrinModoMonitor_Click_1(object sender, EventArgs e)
        {
            if (btnPrinModoMonitor.Text == "Modo Monitor")
            {
                // 90 pixels leaves roughly the tab headers and the first row of buttons visible.
                // The Modo Monitor button sits 14 pixels down, and its caption now offers to
                // switch back.
                this.panel13.Height = 90;
                btnPrinModoMonitor.Text = "Modo Normal";
            }
            else
            {
                // 400 pixels restores the tab area. The designer layout used 373, so the split
                // shifts slightly from the first layout.
                this.panel13.Height = 400;
                btnPrinModoMonitor.Text = "Modo Monitor";
            }

            // Applied in both modes, so the window ends up 1000 by 700 after either toggle.
            this.Size = new Size(1000, 700);

        }
        #endregion
        #region "Eventos del tab control y llenado del grid al mover pestañas"

        //eventos del tackedControl
        private void tcPrincipal_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is Configuraciones, because the pages were added as Principal then
            // Configuraciones. Any other index counts as leaving the tab.
            int selectedIndex = tcPrincipal.SelectedIndex;

            if (selectedIndex == 1)
            {


                // Widens the window so the twelve grid columns have room.
                this.Size = new Size(1100, 700);
                // Each combo column loads its list only while its Items is empty, so the lists are
                // filled on the first visit and reused afterwards. Later visits do not pick up
                // database changes.
                if (dgvConfSuscDia.Items.Count == 0)
                {

                    // A DataGridViewComboBoxColumn refuses changes to Items while DataSource is
                    // set, so DataSource is cleared before adding and set again after.
                    dgvConfSuscDia.DataSource = null;

                    // The values 1 to 7 match the weekday numbers the worker sends as @Dia, where
                    // Monday is 1 and Sunday is 7.
                    dgvConfSuscDia.Items.Add("1");
                    dgvConfSuscDia.Items.Add("2");
                    dgvConfSuscDia.Items.Add("3");
                    dgvConfSuscDia.Items.Add("4");
                    dgvConfSuscDia.Items.Add("5");
                    dgvConfSuscDia.Items.Add("6");
                    dgvConfSuscDia.Items.Add("7");

                    // The column's own Items becomes its DataSource. Because of the Count guard
                    // above, Items is not modified again while it is bound.
                    dgvConfSuscDia.DataSource = dgvConfSuscDia.Items;

                }


                if (dgvConfSuscHora.Items.Count == 0)
                {

                    // Cleared for the same reason as the Dia column: Items cannot change while
                    // bound.
                    dgvConfSuscHora.DataSource = null;

                    Conexion conexion = new Conexion();
                    // The hour options come from KhipuHorasSelect, called with @VALOR 0 and @HORA
                    // 0. A grid value that matches none of the returned strings makes the cell
                    // raise DataError.
                    DataTable dt = conexion.ObtenerDataTable(
                        "KhipuHorasSelect",
                    Config.ConfiguracionGlobal.contraseña,
                    Config.ConfiguracionGlobal.instancia,
                    Config.ConfiguracionGlobal.bd,
                    Config.ConfiguracionGlobal.usuario
                    , new List<SqlParameter>{
                        new SqlParameter("@VALOR",  Convert.ToInt32(0)),
                        new SqlParameter("@HORA",  Convert.ToInt32(0))
                        },
                    CommandType.StoredProcedure
                    );
                    foreach (DataRow row in dt.Rows)
                    {

                        // Stored as text, so the save path's TimeSpan parse works on the string
                        // form returned by the procedure.
                        dgvConfSuscHora.Items.Add(row["Horas"].ToString());
                    }

                    dgvConfSuscHora.DataSource = dgvConfSuscHora.Items;

                }


                if (dgvConfSuscCmbCurrency.Items.Count == 0)
                {

                    dgvConfSuscCmbCurrency.DataSource = null;

                    Conexion conexion = new Conexion();
                    // A plain text query with an empty parameter list, so CommandType.Text is
                    // required here instead of StoredProcedure.
                    DataTable dt = conexion.ObtenerDataTable(
                        "Select Currency from KhipuCurrency",
                       Config.ConfiguracionGlobal.contraseña,
                       Config.ConfiguracionGlobal.instancia,
                       Config.ConfiguracionGlobal.bd,
                       Config.ConfiguracionGlobal.usuario
                    , new List<SqlParameter>(),
                    CommandType.Text
                    );
                    foreach (DataRow row in dt.Rows)
                    {

                        // Currency strings are saved later exactly as they appear in the cell.
                        dgvConfSuscCmbCurrency.Items.Add(row["Currency"].ToString());
                    }

                    dgvConfSuscCmbCurrency.DataSource = dgvConfSuscCmbCurrency.Items;

                }

                if (dgvConfSuscOnDemant.Items.Count == 0)
                {
                    dgvConfSuscOnDemant.DataSource = null;

                    // Only the exact strings "SI" and "NO" pass save validation, and the reload
                    // produces the same pair. All three yes/no columns use this list.
                    dgvConfSuscOnDemant.Items.Add("SI");
                    dgvConfSuscOnDemant.Items.Add("NO");
                    
                    dgvConfSuscOnDemant.DataSource = dgvConfSuscOnDemant.Items;

                }

                if (dgvConfSuscHabilitado.Items.Count == 0)
                {
                    dgvConfSuscHabilitado.DataSource = null;

                    // Same SI/NO pair. On save it becomes 1 or 0 for @Habilitado.
                    dgvConfSuscHabilitado.Items.Add("SI");
                    dgvConfSuscHabilitado.Items.Add("NO");

                    dgvConfSuscHabilitado.DataSource = dgvConfSuscHabilitado.Items;

                }

                if (dgvConfSuscSemanal.Items.Count == 0)
                {
                    dgvConfSuscSemanal.DataSource = null;
                    // For Semanal, "SI" on save expands the row into seven daily rows. On reload
                    // the cell is derived from how many rows share the same RUT, Metodo and
                    // Cuenta, not read from a column.
                    dgvConfSuscSemanal.Items.Add("SI");
                    dgvConfSuscSemanal.Items.Add("NO");

                    dgvConfSuscSemanal.DataSource = dgvConfSuscSemanal.Items;
                }

                if (dgvConfSuscMetodo.Items.Count == 0)
                {

                    dgvConfSuscMetodo.DataSource = null;

                    Conexion conexion = new Conexion();
                    // Method names from sp_khipuMetodosSelect. A saved name must match one of the
                    // worker's dispatch strings exactly, or every pass logs that account with
                    // error code 3.
                    DataTable dt = conexion.ObtenerDataTable(
                      "sp_khipuMetodosSelect",
                    Config.ConfiguracionGlobal.contraseña,
                    Config.ConfiguracionGlobal.instancia,
                    Config.ConfiguracionGlobal.bd,
                    Config.ConfiguracionGlobal.usuario
                    , new List<SqlParameter>{
                        new SqlParameter("@VALOR",  Convert.ToInt32(0)),
                        new SqlParameter("@METODO",  Convert.ToInt32(0))
                        },
                    CommandType.StoredProcedure
                    );
                    foreach (DataRow row in dt.Rows)
                    {

                        dgvConfSuscMetodo.Items.Add(row["Metodo"].ToString());

                    }

                    dgvConfSuscMetodo.DataSource = dgvConfSuscMetodo.Items;
                }

                // Cells 0 to 10 of the rows already present are opened for editing.
                for (int i = 0; i <= dgvConfSusc.Rows.Count - 1; i++) { dgvConfSusc.Rows[i].Cells[0].ReadOnly = false; dgvConfSusc.Rows[i].Cells[1].ReadOnly = false; dgvConfSusc.Rows[i].Cells[2].ReadOnly = false; dgvConfSusc.Rows[i].Cells[3].ReadOnly = false; dgvConfSusc.Rows[i].Cells[4].ReadOnly = false; dgvConfSusc.Rows[i].Cells[5].ReadOnly = false; dgvConfSusc.Rows[i].Cells[6].ReadOnly = false; dgvConfSusc.Rows[i].Cells[7].ReadOnly = false; dgvConfSusc.Rows[i].Cells[8].ReadOnly = false; dgvConfSusc.Rows[i].Cells[9].ReadOnly = false; dgvConfSusc.Rows[i].Cells[10].ReadOnly = false; }


            }
            else
            {
                // Leaving the tab restores the designer's minimum size of 861 by 601 and clears
                // the instance choice and the grid, so unsaved edits are dropped.
                this.Size = new Size(861, 601);
                // Entering the tab again starts from an empty grid until an instance is chosen.
                limpiar();

            }

        }

        /// <summary>
        /// Validates and saves the grid row by row. Each row is written as soon as it passes its
        /// checks, so a failure on row 3 leaves rows 1 and 2 already saved. A failure shows a
        /// message naming the 1-based row, moves focus and returns without reloading. Weekly rows
        /// are rewritten as seven day rows, other rows are upserted one at a time, and the grid is
        /// reloaded from the database when all rows pass.
        /// </summary>
        private void btnConfGuar_Click(object sender, EventArgs e)
        {

            // Stops one short of Rows.Count because the last row is the grid's empty new-row
            // placeholder. With only that row present, the body never runs and nothing is saved.
            for (int i = 0; i < dgvConfSusc.Rows.Count - 1; i++)
            {
                // Verifica si la fila no es la fila nueva (fila de entrada vacía)
                if (!dgvConfSusc.Rows[i].IsNewRow)
                {

                    // Read before the checks. It is normalized and parsed further down, after the
                    // RUT checks.
                    object value = dgvConfSusc.Rows[i].Cells["dgvConfSuscHora"].Value;

                    // Checked inside the loop, so a save with no instance selected shows this
                    // message only when at least one real row exists.
                    if (String.IsNullOrEmpty(cmbConfInstancias.Text))
                    {
                        MessageBox.Show($"Debe seleccionar una instancia",
                       "Mensaje informativo", MessageBoxButtons.OK,
                       MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                       MessageBoxOptions.DefaultDesktopOnly);
                        return;
                    }

                    // Validación del campo Dia de la fila actual
                    object campoDia = dgvConfSusc.Rows[i].Cells[2].Value;

                    // The day must parse as an integer, and the combo strings "1" to "7" pass.
                    // Weekly rows must also pass, although their own day is replaced by 1 to 7
                    // when saved.
                    if (campoDia == null || !int.TryParse(campoDia.ToString(), out _))
                    {

                        MessageBox.Show($"El campo Dia en la fila {i + 1} debe ser un número entero.",
                                        "Mensaje informativo", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly);
                        // Moves the grid's current cell to the failing cell so the user lands on
                        // it.
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[2];
                        return;
                    }

                    // Validación del campo RutEmpresa de la fila actual
                    object campoRutEmpresa = dgvConfSusc.Rows[i].Cells["dgvConfSuscRutEmpresa"].Value;
                    // Both null and an empty string are rejected before the RUT format check,
                    // which works on the text.
                    if (campoRutEmpresa == null || campoRutEmpresa.ToString() == "")
                    {
                        MessageBox.Show($"El campo RutEmpresa en la fila {i + 1} debe ser distinto de vacio.",
                                        "Mensaje informativo", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells["dgvConfSuscRutEmpresa"];
                        return;
                    }

                    // Rut.ValidaRut alone decides what counts as a valid RUT; the text is passed
                    // unchanged.
                    if (!Rut.ValidaRut(campoRutEmpresa.ToString()))
                    {
                        MessageBox.Show($"El campo RutEmpresa en la fila {i + 1} el rut debe ser valido.",
                                        "Mensaje informativo", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells["dgvConfSuscRutEmpresa"];
                        return;
                    }



                    // A value longer than 11 characters keeps only the 7 characters starting at
                    // index 11. A shorter value is passed on as it is.
                    if (value != null && value.ToString().Length > 11)
                    {
                        value = dgvConfSusc.Rows[i].Cells["dgvConfSuscHora"].Value.ToString().Substring(11, 7);

                    }
                    else
                    {

                        value = dgvConfSusc.Rows[i].Cells["dgvConfSuscHora"].Value;

                    }

                    // TimeSpan.TryParse accepts forms such as "9:30", which becomes 09:30:00. The
                    // parsed time, not the cell text, is what gets stored.
                    if (value == null || !TimeSpan.TryParse(value.ToString(), out TimeSpan time))
                    {
                        MessageBox.Show($"El campo Hora en la fila {i + 1} debe tener un formato válido (HH:mm:ss).",
                                        "Mensaje informativo", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[3]; // Coloca el foco en la celda inválida
                        return;
                    }

                    // Validación del campo OnDemant de la fila actual
                    object campoOnDemant = dgvConfSusc.Rows[i].Cells["dgvConfSuscOnDemant"].Value;
                    // The match is exact and case-sensitive: "si" or "Si" fail, and so does an
                    // empty cell.
                    if (campoOnDemant == null || (campoOnDemant.ToString() != "SI" && campoOnDemant.ToString() != "NO"))
                    {

                        MessageBox.Show($"El campo OnDemant en la fila {i + 1} debe ser 'SI' o 'NO'.",
                                        "Mensaje informativo", MessageBoxButtons.OK,
                                        MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                        MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[4];
                        return;
                    }

                    object campoSemanal = dgvConfSusc.Rows[i].Cells["dgvConfSuscSemanal"].Value;
                    // Same exact SI/NO rule. This value decides below between the seven-day
                    // rewrite and a single upsert.
                    if (campoSemanal == null || (campoSemanal.ToString() != "SI" && campoSemanal.ToString() != "NO"))
                    {
                        MessageBox.Show($"El campo Semanal en la fila {i + 1} debe ser 'SI' o 'NO'.",
                                      "Mensaje informativo", MessageBoxButtons.OK,
                                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                      MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[4];
                        return;
                    }

                    object campoHabilitado = dgvConfSusc.Rows[i].Cells["dgvConfSuscHabilitado"].Value;
                    // Same SI/NO rule. The value is saved as 1 or 0.
                    if (campoHabilitado == null || (campoHabilitado.ToString() != "SI" && campoHabilitado.ToString() != "NO"))
                    {
                        MessageBox.Show($"El campo Habilitado en la fila {i + 1} debe ser 'SI' o 'NO'.",
                                      "Mensaje informativo", MessageBoxButtons.OK,
                                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                      MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[5];
                        return;
                    }

                    object campoFechaInicial = dgvConfSusc.Rows[i].Cells["dgvConfSuscFecIni"].Value;
                    // Needs exactly a four-digit year, a dash and a two-digit month under the
                    // invariant culture. A value with a day added, or a one-digit month, fails.
                    // The text itself, not the parsed date, is what gets saved.
                    if (campoFechaInicial == null || !DateTime.TryParseExact(campoFechaInicial.ToString(), "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fechainicial))
                    {
                        MessageBox.Show($"El campo FechaInicial en la fila {i + 1} debe tener un formato válido (YYYY-MM).",
                                      "Mensaje informativo", MessageBoxButtons.OK,
                                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                      MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[7];
                        return;
                    }

                    object campoFechaFinal = dgvConfSusc.Rows[i].Cells["dgvConfSuscFecFin"].Value;
                    // Same exact year-month rule for the end of the booking range. No check
                    // compares it with the start.
                    if (campoFechaFinal == null || !DateTime.TryParseExact(campoFechaFinal.ToString(), "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fechafinal))
                    {
                        MessageBox.Show($"El campo FechaFinal en la fila {i + 1} debe tener un formato válido (YYYY-MM).",
                                      "Mensaje informativo", MessageBoxButtons.OK,
                                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                      MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[8];
                        return;
                    }

                    object campoCuenta = dgvConfSusc.Rows[i].Cells["dgvConfSuscCuenta"].Value;
                    // Cuenta is free text. Only null and empty are rejected, and whitespace
                    // passes.
                    if (campoCuenta == null || string.IsNullOrEmpty(campoCuenta.ToString()))
                    {
                        MessageBox.Show($"El campo Cuenta en la fila {i + 1} no puede estar vacío.",
                                      "Mensaje informativo", MessageBoxButtons.OK,
                                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                      MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells[9];
                        return;
                    }

                    object campoMetodo = dgvConfSusc.Rows[i].Cells["dgvConfSuscMetodo"].Value;
                    // Any non-empty method passes here, even one the worker does not dispatch on.
                    if (campoMetodo == null || string.IsNullOrEmpty(campoMetodo.ToString()))
                    {
                        MessageBox.Show($"El campo Método en la fila {i + 1} no puede estar vacío.",
                                      "Mensaje informativo", MessageBoxButtons.OK,
                                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                      MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells["dgvConfSuscMetodo"];
                        return;
                    }

                    object campoCurrency = dgvConfSusc.Rows[i].Cells["dgvConfSuscCmbCurrency"].Value;
                    // Only null and empty are rejected. The combo limits normal input to values
                    // from KhipuCurrency.
                    if (campoCurrency == null || string.IsNullOrEmpty(campoCurrency.ToString()))
                    {
                        MessageBox.Show($"El campo Currency en la fila {i + 1} no puede estar vacío.",
                                      "Mensaje informativo", MessageBoxButtons.OK,
                                      MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                                      MessageBoxOptions.DefaultDesktopOnly);
                        dgvConfSusc.CurrentCell = dgvConfSusc.Rows[i].Cells["dgvConfSuscCmbCurrency"];
                        return;
                    }


                    // Validation leaves only "SI" or "NO", so this is SI → "1" and NO → "0". The
                    // same holds for the next two lines.
                    string campoOnDemantValue = campoOnDemant.ToString() == "SI" ? "1" : "0";
                    string campoHabilitadoValue = campoHabilitado.ToString() == "SI" ? "1" : "0";
                    string campoSemanalValue = campoSemanal.ToString() == "SI" ? "1" : "0";
                    // The normalized time text, for example 09:30:00, is what both branches send
                    // as @Horas.
                    string valueTime = time.ToString();
                    // One connection object serves every call for this row, including all seven
                    // upserts of a weekly row.
                    Conexion conexion = new Conexion();

                    // A weekly row first deletes every stored configuration for its account,
                    // instance and method. It then upserts one row per day from 1 to 7, so the
                    // result is always exactly seven rows however many existed before.
                    if (campoSemanalValue == "1")
                    {
                        //borra la configuracion de la cuenta y metodo para luego insertar los 7 dias
                        conexion.ObtenerDataTable("sp_DeleteKhipuConfiguration",
                    Config.ConfiguracionGlobal.contraseña,
                    Config.ConfiguracionGlobal.instancia,
                    Config.ConfiguracionGlobal.bd,
                    Config.ConfiguracionGlobal.usuario
                    , new List<SqlParameter>{
                        new SqlParameter("@cuenta",dgvConfSusc.Rows[i].Cells["dgvConfSuscCuenta"].Value.ToString()),
                        new SqlParameter("@instancia",Convert.ToInt32(cmbConfInstancias.SelectedItem)),
                        new SqlParameter("@metodo",dgvConfSusc.Rows[i].Cells["dgvConfSuscMetodo"].Value.ToString())
                        },
                        CommandType.StoredProcedure
                        );


                        // Days 1 to 7 match the worker's weekday numbering, Monday 1 through
                        // Sunday 7, so the account is due at the same hour every day.
                        for (int j = 1; j <= 7; j++)
                        {
                            // An empty Id cell becomes 0. All seven rows carry the same Id, hour,
                            // flags, range, account and method, and differ only in Dia.
                            Subscriptor SubscriptorConf = new Subscriptor
                            {
                                Id = dgvConfSusc.Rows[i].Cells[0].Value != null ? Convert.ToInt32(dgvConfSusc.Rows[i].Cells[0].Value) : 0,
                                RutEmpresa = dgvConfSusc.Rows[i].Cells[1].Value.ToString(),
                                Dia = j,
                                Hora = valueTime,
                                Semanal = Convert.ToInt32(campoSemanalValue),
                                OnDemant = Convert.ToInt32(campoOnDemantValue),
                                Habilitado = Convert.ToInt32(campoHabilitadoValue),
                                Currency = Convert.ToString(campoCurrency),
                                FechaInicial = dgvConfSusc.Rows[i].Cells["dgvConfSuscFecIni"].Value.ToString(),
                                FechaFinal = dgvConfSusc.Rows[i].Cells["dgvConfSuscFecFin"].Value.ToString(),
                                Cuenta = dgvConfSusc.Rows[i].Cells["dgvConfSuscCuenta"].Value.ToString(),
                                Metodo = dgvConfSusc.Rows[i].Cells["dgvConfSuscMetodo"].Value.ToString(),
                            };

                            // The weekly upserts do not read their results, so this branch writes
                            // no insert or update line to the log.
                            conexion.ObtenerDataTable("sp_KhipuConfiguracionUpsert",
                        Config.ConfiguracionGlobal.contraseña,
                        Config.ConfiguracionGlobal.instancia,
                        Config.ConfiguracionGlobal.bd,
                        Config.ConfiguracionGlobal.usuario
                        , new List<SqlParameter>{
                        new SqlParameter("@id", SubscriptorConf.Id),
                        new SqlParameter("@RutEmpresa", SubscriptorConf.RutEmpresa),
                        new SqlParameter("@Instancia", cmbConfInstancias.SelectedItem),
                        new SqlParameter("@Dia",  SubscriptorConf.Dia),
                        new SqlParameter("@Horas",  SubscriptorConf.Hora),
                        new SqlParameter("@OnDemant",  SubscriptorConf.OnDemant),
                        new SqlParameter("@Habilitado",  SubscriptorConf.Habilitado),
                        new SqlParameter("@Currency",  SubscriptorConf.Currency),
                        new SqlParameter("@BookingDateStart",  SubscriptorConf.FechaInicial),
                        new SqlParameter("@BookingDateEnd",  SubscriptorConf.FechaFinal),
                        new SqlParameter("@Cuenta",  SubscriptorConf.Cuenta),
                        new SqlParameter("@Metodo",  SubscriptorConf.Metodo)
                        },
                        CommandType.StoredProcedure
                        );

                        }

                    }
                    else
                    {

                        // A non-weekly row keeps its own day, converted from the validated text.
                        Subscriptor SubscriptorConf = new Subscriptor
                        {
                            Id = dgvConfSusc.Rows[i].Cells[0].Value != null ? Convert.ToInt32(dgvConfSusc.Rows[i].Cells[0].Value) : 0,
                            RutEmpresa = dgvConfSusc.Rows[i].Cells[1].Value.ToString(),
                            Dia = Convert.ToInt32(campoDia),
                            Hora = valueTime,
                            Semanal = Convert.ToInt32(campoSemanalValue),
                            OnDemant = Convert.ToInt32(campoOnDemantValue),
                            Habilitado = Convert.ToInt32(campoHabilitadoValue),
                            Currency = Convert.ToString(campoCurrency),
                            FechaInicial = dgvConfSusc.Rows[i].Cells["dgvConfSuscFecIni"].Value.ToString(),
                            FechaFinal = dgvConfSusc.Rows[i].Cells["dgvConfSuscFecFin"].Value.ToString(),
                            Cuenta = dgvConfSusc.Rows[i].Cells["dgvConfSuscCuenta"].Value.ToString(),
                            Metodo = dgvConfSusc.Rows[i].Cells["dgvConfSuscMetodo"].Value.ToString(),
                        };
                        // The procedure's first cell reports "Inserted" or "Updated". Only that
                        // text decides which log line appears.
                        DataTable dt = conexion.ObtenerDataTable("sp_KhipuConfiguracionUpsert",
                        Config.ConfiguracionGlobal.contraseña,
                        Config.ConfiguracionGlobal.instancia,
                        Config.ConfiguracionGlobal.bd,
                        Config.ConfiguracionGlobal.usuario
                        , new List<SqlParameter>{
                        new SqlParameter("@id", SubscriptorConf.Id),
                        new SqlParameter("@RutEmpresa", SubscriptorConf.RutEmpresa),
                        new SqlParameter("@Instancia", cmbConfInstancias.SelectedItem),
                        new SqlParameter("@Dia",  SubscriptorConf.Dia),
                        new SqlParameter("@Horas",  SubscriptorConf.Hora),
                        new SqlParameter("@OnDemant",  SubscriptorConf.OnDemant),
                        new SqlParameter("@Habilitado",  SubscriptorConf.Habilitado),
                        new SqlParameter("@Currency",  SubscriptorConf.Currency),
                        new SqlParameter("@BookingDateStart",  SubscriptorConf.FechaInicial),
                        new SqlParameter("@BookingDateEnd",  SubscriptorConf.FechaFinal),
                        new SqlParameter("@Cuenta",  SubscriptorConf.Cuenta),
                        new SqlParameter("@Metodo",  SubscriptorConf.Metodo)
                        },
                        CommandType.StoredProcedure
                        );

                        // An empty result table writes no log line, and neither does any
                        // first-cell text other than the two checked below.
                        if (dt.Rows.Count > 0)
                        {
                            if (dt.Rows[0][0].ToString() == "Inserted")
                            {
                                // While the worker runs, the message goes through ReportProgress
                                // (14 for insert, 13 for update) so it lands in the same log
                                // stream. Otherwise it is appended here directly.
                                if (_backgroundWorker != null && _backgroundWorker.IsBusy)
                                {
                                    _backgroundWorker.ReportProgress(14);
                                }
                                else
                                {
                                    // Written directly because the progress handler writes nothing
                                    // when the worker is not busy.
                                    rtbPrinLog.AppendText("\n");
                                    rtbPrinLog.AppendText(System.DateTime.Now + " Se ha insertado correctamente el registro");
                                    rtbPrinLog.ScrollToCaret();
                                }
                                ;
                            }
                            else if (dt.Rows[0][0].ToString() == "Updated")
                            {
                                // Same routing as the insert message, using code 13.
                                if (_backgroundWorker != null && _backgroundWorker.IsBusy)
                                {
                                    _backgroundWorker.ReportProgress(13);
                                }
                                else
                                {
                                    rtbPrinLog.AppendText("\n");
                                    rtbPrinLog.AppendText(System.DateTime.Now + " Suscriptor actualizado correctamente.\n");
                                    rtbPrinLog.ScrollToCaret();
                                }
                            }
                        }

                    }
                   


                }


                // This block sits inside the row loop, so the instance setting is written, and a
                // log line added, once per saved row.
                if (!string.IsNullOrEmpty(cmbConfInstancias.Text))
                {
                    if (_backgroundWorker != null && _backgroundWorker.IsBusy)
                    {
                        rtbPrinLog.AppendText("\n");
                        // Stores the combo's instance under section Instancias, key instancia,
                        // through Config.WriteValue.
                        config.WriteValue("Instancias", "instancia", cmbConfInstancias.Text);
                        _backgroundWorker.ReportProgress(15);
                    }
                    else
                    {
                        rtbPrinLog.AppendText("\n");
                        config.WriteValue("Instancias", "instancia", cmbConfInstancias.Text);
                        // The time is joined to the text without a space, unlike most other log
                        // lines.
                        rtbPrinLog.AppendText(System.DateTime.Now + "Se ha guardado correctamente la configuración de la instancia "+cmbConfInstancias.Text+"\n");
                        rtbPrinLog.ScrollToCaret();
                    }
                   


                }

            }
            

            // Reached only when every row passed, because any failed check returns earlier and
            // leaves the user's edits in the grid.
            recargagrilla();
        }

        /// <summary>
        /// Reloads the grid for the selected instance after a save. The body matches the combo's
        /// change handler.
        /// </summary>
        private void recargagrilla()
        {


            // The flag is raised while rows are added and lowered at the end.
            loadingData = true; // Desactiva los eventos
            // After limpiar the selected item is null, and Convert.ToInt32 of null is 0, so the
            // query then runs for instance 0.
            object value = cmbConfInstancias.SelectedItem;
            Conexion conexion = new Conexion();

            // KhipuConfiguracionSelect returns every stored configuration row of the instance, one
            // row per day for weekly accounts.
            DataTable dt = conexion.ObtenerDataTable("KhipuConfiguracionSelect",
          Config.ConfiguracionGlobal.contraseña,
          Config.ConfiguracionGlobal.instancia,
          Config.ConfiguracionGlobal.bd,
          Config.ConfiguracionGlobal.usuario
          , new List<SqlParameter>{
                        new SqlParameter("@instancia",  Convert.ToInt32(value))
                        },
          CommandType.StoredProcedure
          );

            // Clearing first means the grid mirrors the database exactly, and unsaved rows are
            // dropped.
            dgvConfSusc.Rows.Clear(); // Limpia las filas antes de cargar los datos existentes




            foreach (DataRow row in dt.Rows)
            {
                // Rows.Add returns the new row's index, so each database row maps to its own grid
                // row before the placeholder row.
                int newRowIndex = dgvConfSusc.Rows.Add(); // Añade una nueva fila y obtiene su índice
                DataGridViewRow newRow = dgvConfSusc.Rows[newRowIndex];


                // Asigna los valores a las celdas
                newRow.Cells["dgvConfSuscId"].Value = row["id"];
                newRow.Cells["dgvConfSuscRutEmpresa"].Value = row["RutEmpresa"];
                // Day and hour are turned into strings so they can match the string items of the
                // combo columns.
                newRow.Cells["dgvConfSuscDia"].Value = row["Dia"].ToString();
                newRow.Cells["dgvConfSuscHora"].Value = row["Horas"].ToString();
                // Bit columns come back as True or False; ToString gives "True" or "False", which
                // is mapped to the SI and NO items. DBNull gives NO.
                newRow.Cells["dgvConfSuscOnDemant"].Value = row["OnDemant"].ToString() == "True" ? "SI" : "NO";
                newRow.Cells["dgvConfSuscHabilitado"].Value = row["Habilitado"].ToString() == "True" ? "SI" : "NO";
                newRow.Cells["dgvConfSuscCmbCurrency"].Value = row["Currency"].ToString();
                // Range values are copied as returned. The save path later needs them in
                // year-month form.
                newRow.Cells["dgvConfSuscFecIni"].Value = row["BookingDateStart"];
                newRow.Cells["dgvConfSuscFecFin"].Value = row["BookingDateEnd"];
                newRow.Cells["dgvConfSuscCuenta"].Value = row["Cuenta"];
                newRow.Cells["dgvConfSuscMetodo"].Value = row["Metodo"];

                // These three values identify an account and method, and are used to tell weekly
                // groups apart.
                string valueToCheck = row["RutEmpresa"].ToString();
                string method = row["Metodo"].ToString();
                string account = row["Cuenta"].ToString();

                // Calcula el número de registros consecutivos con lógica
                int count = dt.Rows.Cast<DataRow>()
                .Count(r => r["RutEmpresa"].ToString() == valueToCheck
                        && r["Metodo"].ToString() == method
                        && r["Cuenta"].ToString() == account);

                // Semanal is derived rather than stored: it is SI when at least seven rows in the
                // whole result share this row's RUT, Metodo and Cuenta, counting the row itself.
                // For example, a weekly save leaves seven matching rows, so each shows SI; two
                // daily rows for the same account show NO.
                newRow.Cells["dgvConfSuscSemanal"].Value = count >= 7 ? "SI" : "NO";

            }

            // Autoajustar columnas después
            dgvConfSusc.AutoResizeColumns();


            // Makes every cell except the method column editable again after the reload, covering
            // the placeholder row too.
            for (int i = 0; i <= dgvConfSusc.Rows.Count - 1; i++)
            {
                dgvConfSusc.Rows[i].Cells[0].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[1].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[2].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[3].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[4].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[5].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[6].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[7].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[8].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[9].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[10].ReadOnly = false;
            }
            // Lowered only after all rows and cell flags are set.
            loadingData = false; // Reactiva los eventos






        }

        /// <summary>
        /// Runs whenever the instance selection changes, including the change limpiar makes. Loads
        /// that instance's rows the same way recargagrilla does.
        /// </summary>
        private void cmbConfInstancias_SelectedValueChanged(object sender, EventArgs e)
        {

            // Raised for the duration of the load, the same as in recargagrilla.
            loadingData = true; // Desactiva los eventos

            // A null item, after the combo is cleared, gives instance 0 through Convert.ToInt32.
            object value = cmbConfInstancias.SelectedItem;

            Conexion conexion = new Conexion();

            // The same procedure and single @instancia parameter as recargagrilla.
            DataTable dt = conexion.ObtenerDataTable("KhipuConfiguracionSelect",
          Config.ConfiguracionGlobal.contraseña,
          Config.ConfiguracionGlobal.instancia,
          Config.ConfiguracionGlobal.bd,
          Config.ConfiguracionGlobal.usuario
          , new List<SqlParameter>{
                        new SqlParameter("@instancia",  Convert.ToInt32(value))
                        },
          CommandType.StoredProcedure
          );


            // Any unsaved edits for the previously selected instance are dropped here.
            dgvConfSusc.Rows.Clear(); // Limpia las filas antes de cargar los datos existentes




            foreach (DataRow row in dt.Rows)
            {
                // One grid row per database row, filled cell by cell below.
                int newRowIndex = dgvConfSusc.Rows.Add(); // Añade una nueva fila y obtiene su índice
                DataGridViewRow newRow = dgvConfSusc.Rows[newRowIndex];


                // Asigna los valores a las celdas
                newRow.Cells["dgvConfSuscId"].Value = row["id"];
                newRow.Cells["dgvConfSuscRutEmpresa"].Value = row["RutEmpresa"];
                newRow.Cells["dgvConfSuscDia"].Value = row["Dia"].ToString();
                newRow.Cells["dgvConfSuscHora"].Value = row["Horas"].ToString();
                // Bit values are mapped to SI or NO, and anything other than "True" becomes NO.
                newRow.Cells["dgvConfSuscOnDemant"].Value = row["OnDemant"].ToString() == "True" ? "SI" : "NO";
                newRow.Cells["dgvConfSuscHabilitado"].Value = row["Habilitado"].ToString() == "True" ? "SI" : "NO";

                newRow.Cells["dgvConfSuscCmbCurrency"].Value = row["Currency"].ToString();
                newRow.Cells["dgvConfSuscFecIni"].Value = row["BookingDateStart"];
                newRow.Cells["dgvConfSuscFecFin"].Value = row["BookingDateEnd"];
                newRow.Cells["dgvConfSuscCuenta"].Value = row["Cuenta"];
                newRow.Cells["dgvConfSuscMetodo"].Value = row["Metodo"];


                string valueToCheck = row["RutEmpresa"].ToString();
                string method = row["Metodo"].ToString();
                string account = row["Cuenta"].ToString();

                // Calcula el número de registros consecutivos con lógica
                int count = dt.Rows.Cast<DataRow>()
                .Count(r => r["RutEmpresa"].ToString() == valueToCheck
                        && r["Metodo"].ToString() == method
                        && r["Cuenta"].ToString() == account);

                // The same seven-or-more rule as the reload: a group of seven or more rows sharing
                // RUT, method and account marks each of its rows SI.
                newRow.Cells["dgvConfSuscSemanal"].Value = count >= 7 ? "SI" : "NO";

            }


            // Autoajustar columnas después
            dgvConfSusc.AutoResizeColumns();


            // Same editability reset as the reload, cells 0 to 10 on every row.
            for (int i = 0; i <= dgvConfSusc.Rows.Count - 1; i++)
            {
                dgvConfSusc.Rows[i].Cells[0].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[1].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[2].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[3].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[4].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[5].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[6].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[7].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[8].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[9].ReadOnly = false;
                dgvConfSusc.Rows[i].Cells[10].ReadOnly = false;
            }
            // Lowered at the end of the load, as in recargagrilla.
            loadingData = false; // Reactiva los eventos


        }
        #endregion

        #region Eventos, Funciones y Procedimientos del BackGroundWorker 

        //evento para el backgroundworker que actualiza los datos en la UI
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            // Messages are written only while the worker is busy. A code reported at any other
            // time, such as 16 from a deletion while idle, leaves no log line.
            if (_backgroundWorker != null && _backgroundWorker.IsBusy)
            {

                // The code picks the text: 3 and 6 are per-account failure and success, 9 opens a
                // minute's pass, 12 is a stop, 13 to 16 come from the configuration tab, 17
                // announces an account and 18 means nothing was due.
                int idMsg = e.ProgressPercentage;
                string stringMsg = "";
                // For codes 3, 6 and 17 the worker passes the account's RUT as UserState. For
                // other codes it is null and prints as nothing.
                string userState = e.UserState as string;

                switch (idMsg)
                {
                    //en proceso de consulta
                    case 0: { stringMsg = System.DateTime.Now + " Instancia" + instancia + " iniciando consulta"; } break;
                    case 1: { stringMsg = "primera ejecucion" + System.DateTime.Now; } break;
                    case 2: { stringMsg = "corre cada una hora" + System.DateTime.Now; } break;
                    case 3: { stringMsg = System.DateTime.Now + " Instancia " + instancia + " " + userState + " Error al consultar a khipu"; } break;
                    case 4: { stringMsg = System.DateTime.Now + " Instancia " + instancia + " Configuracion Cargada con exito"; } break;
                    case 5: { stringMsg = System.DateTime.Now + " Instancia " + instancia + " Archivo de configuracion cargado exitosamente"; } break;
                    case 6: { stringMsg = System.DateTime.Now + " Instancia " + instancia + " " + userState + " Consulta a khipu exitosa"; } break;
                    case 7: { stringMsg = System.DateTime.Now + " llenando los resultados en la tabla temporal"; } break;
                    case 8: { stringMsg = System.DateTime.Now + " pasando valores al array"; } break;
                    case 9: { stringMsg = System.DateTime.Now + " Buscando coincidencias de horario en la base de datos para enviar al servicio post"; } break;
                    case 10: { stringMsg = System.DateTime.Now + " actualizando valor en tabla temporal"; } break;
                    case 11: { stringMsg = System.DateTime.Now + " Instancia " + instancia + " Tarea finalizada"; } break;
                    case 12: { stringMsg = System.DateTime.Now + " Instancia " + instancia + " Proceso detenido por el usuario"; } break;
                    case 13: { stringMsg = System.DateTime.Now + " Instancia " + instancia + " Suscriptores actualizados con exito"; } break;
                    case 14: { stringMsg = System.DateTime.Now + "Instancia " + instancia + " Suscriptores grabados  con exito"; } break;
                    case 15: { stringMsg = System.DateTime.Now + " Configuracion Instancia vigia grabada con exito"; } break;
                    case 16: { stringMsg = System.DateTime.Now + " Fila Eliminada con exito"; } break;
                    case 17: { stringMsg = System.DateTime.Now + " realizando consulta servicio al servicio post con el rut "+ userState; } break;
                    case 18: { stringMsg = System.DateTime.Now + " Consulta realizada sin resultados"; } break;
                    case 19: { stringMsg = System.DateTime.Now + " Consulta realizada sin resultados"; } break;
                    default: break;

                }

                // Past 500 lines the whole log is wiped rather than trimmed, so older history is
                // lost at once.
                if (rtbPrinLog.Lines.Length > 500)
                {
                    rtbPrinLog.Text = "";

                }

                // A blank line separates entries. An unknown code still adds one, followed by an
                // empty message.
                rtbPrinLog.AppendText("\n");

                // Code 9 starts each minute's pass, so a dashed rule is drawn before it to split
                // the log into passes.
                if (idMsg == 9)
                {
                    rtbPrinLog.AppendText("--------------------------------------------------------------------------------------------------------\n");
                }

                rtbPrinLog.AppendText(stringMsg + "\n");
                // Keeps the newest line in view.
                rtbPrinLog.ScrollToCaret();
            }


        }


        //procedimiento que consulta a khipu los suscriptores programados de manera asincrona
        public void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // The first code of every run announces that configuration was loaded.
            _backgroundWorker.ReportProgress(5);



            // A fresh token source each run replaces the previous one, so a stop click always
            // cancels the current run.
            _cancellationTokenSource = new CancellationTokenSource();
            // The token is copied once; the checks below read this copy.
            var cancellationToken = _cancellationTokenSource.Token;


            // This timer is disposed on every path that leaves the method.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 3000; // Intervalo en milisegundos (3000 ms = 3 segundos)




            // Checked once before the loop; after that, cancellation is only seen after a pass.
            if (cancellationToken.IsCancellationRequested)
            {
                // Libera los recursos asociados con el Timer
                timer.Dispose();
                // e.Cancel marks the run as cancelled in the worker's completion arguments.
                e.Cancel = true;
                _backgroundWorker.ReportProgress(12);
                btnPrinIniciar.Text = "Iniciar";
                return;
            }



            if (_backgroundWorker.CancellationPending)
            {
                // Libera los recursos asociados con el Timer
                timer.Dispose();
                e.Cancel = true;
                _backgroundWorker.ReportProgress(12);
                btnPrinIniciar.Text = "Iniciar";
                return;
            }


            //consultas de la base de datos
            while (true)
            {




                // Work happens only during second 0 of a minute. Any other iteration skips the
                // block and loops straight back, so the loop keeps checking the clock until the
                // next minute starts.
                if (DateTime.Now.Second == 0)
                {
                    // Set by the switch below before it is sent as @Dia.
                    int dayOfWeek;



                    // A new connection object for each pass, disposed at the end of the using
                    // block even when the pass returns early on cancellation.
                    using (Conexion conexionVigia = new Conexion())
                    {


                        // .NET numbers Sunday as 0. This remaps to Monday 1 through Sunday 7, the
                        // same numbering as the Dia combo and the seven-day weekly save; for
                        // example Sunday becomes 7.
                        switch (DateTime.Today.DayOfWeek)
                        {
                            case DayOfWeek.Monday:
                                dayOfWeek = 1;
                                break;
                            case DayOfWeek.Tuesday:
                                dayOfWeek = 2;
                                break;
                            case DayOfWeek.Wednesday:
                                dayOfWeek = 3;
                                break;
                            case DayOfWeek.Thursday:
                                dayOfWeek = 4;
                                break;
                            case DayOfWeek.Friday:
                                dayOfWeek = 5;
                                break;
                            case DayOfWeek.Saturday:
                                dayOfWeek = 6;
                                break;
                            case DayOfWeek.Sunday:
                                dayOfWeek = 7;
                                break;
                            default:
                                // Only reached for a value outside the seven named days.
                                dayOfWeek = 0;
                                break;
                        }

                        #region "consultando instancia a la cual pertenecen los suscriptores"


                        // Code 9 draws the separator and opens this pass's log section.
                        _backgroundWorker.ReportProgress(9);

                        DateTime horaActual = DateTime.Now;

                        // A 24-hour clock text; 2:05 PM gives "14:05:00". It is taken after the
                        // second-0 check, so it normally ends in ":00".
                        string horaActualFormatted = horaActual.ToString("HH:mm:ss");


                        // Asks which configurations of this instance are due for this time and
                        // weekday. The matching rule lives in the procedure.
                        DataTable dt = conexionVigia.ObtenerDataTable("sp_khipuConsultaVigia",
                        Config.ConfiguracionGlobal.contraseña,
                        Config.ConfiguracionGlobal.instancia,
                        Config.ConfiguracionGlobal.bd,
                        Config.ConfiguracionGlobal.usuario
                        , new List<SqlParameter>{
                        new SqlParameter("@HoraInicial",  horaActualFormatted),
                        new SqlParameter("@Dia",  dayOfWeek),
                        new SqlParameter("@Instancia",  Convert.ToInt32(instancia))
                        },
                        CommandType.StoredProcedure
                        );

                        #endregion

                        #region "consultando suscriptores y consultando sus saldos en khipu"


                        //si hubieran cuentas disponibles, se procede a consultar los saldos
                        if (dt.Rows.Count > 0)
                        {

                            // Accounts run one after another in row order. A slow bank call delays
                            // the ones after it and the next pass.
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                // An exception for one account ends only that account. It is
                                // logged as an error, the cancellation checks below still run, and
                                // the loop goes on to the next row.
                                try
                                {
                                    // The row is read inside the try, so a missing column is
                                    // caught and logged like any other failure.
                                    DataRow dr = dt.Rows[i];


                                    // Logs the RUT being queried before the call, using its stored
                                    // form.
                                    _backgroundWorker.ReportProgress(17, dr["RutEmpresa"]);
                                    // The stored RUT is reformatted below before it is sent to the
                                    // bank methods.
                                    object rutEmpresa = dr["RutEmpresa"];
                                    object fechaInicio = dr["BookingDateStart"];
                                    object fechaTermino = dr["BookingDateEnd"];
                                    object currency = dr["Currency"];
                                    object cuenta = dr["Cuenta"];
                                    object metodo = dr["Metodo"];


                                    #region "Consultando a khipu segun el metodo"

                                    //llenando la respuesta del servicio rest
                                    string respuestarestservice = "";

                                    string rutEmpresaString;

                                    string inputString = rutEmpresa.ToString();

                                    // Removes dots and the dash so the RUT can be regrouped from
                                    // the right.
                                    string rutEmpresa_Final = inputString.Replace(".", string.Empty).Replace("-", string.Empty);

                                    // Dots and the dash are stripped, and the remaining characters
                                    // are regrouped from the right as x.3.3-1. For example,
                                    // 123456789 becomes 12.345.678-9 and 12345678 becomes
                                    // 1.234.567-8. With fewer than 7 characters left, Substring
                                    // throws, and the catch below logs the account as an error.
                                    int largoRut = rutEmpresa_Final.Length;
                                    rutEmpresaString = rutEmpresa_Final.Substring(0, largoRut - 7) + "." + rutEmpresa_Final.Substring(largoRut - 7, 3) + "." + rutEmpresa_Final.Substring(largoRut - 4, 3) + "-" + rutEmpresa_Final.Substring(largoRut - 1, 1);

                                    // From here on the formatted RUT is what the bank methods
                                    // receive; the log lines still use the stored form from the
                                    // row.
                                    rutEmpresa = rutEmpresaString;

                                    // A new MetodosKhipu for each account; nothing is carried from
                                    // one account to the next.
                                    MetodosKhipu metodosKhipu = new MetodosKhipu();

                                    // The method name picks the call by exact, case-sensitive
                                    // comparison. A name matching none of these branches leaves
                                    // the response empty, and the account is logged with code 3.
                                    if (Convert.ToString(metodo)== "BciBookedRangeTransactionsPersonal")
                                    {
                                       respuestarestservice = metodosKhipu.ObtenerBookedRangeTransactionsPersonal(Convert.ToString(rutEmpresa), Convert.ToString(cuenta), Convert.ToString(fechaInicio), Convert.ToString(fechaTermino));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuChileBookedRangeTransactions")
                                    {
                                        // Chile calls pass currency, and the booked-range call
                                        // also passes its own method name as the last argument.
                                        respuestarestservice = metodosKhipu.ObtenerBookedRangeTransactionsChile(Convert.ToString(rutEmpresa), Convert.ToString(cuenta), Convert.ToString(currency),Convert.ToString(fechaInicio), Convert.ToString(fechaTermino), "KhipuChileBookedRangeTransactions");


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuChilePendingCurrentDayBalances")
                                    {
                                        // Pending-balance and pending-transaction calls send no
                                        // date range; they take the RUT, the account and, for
                                        // Chile, the currency.
                                        respuestarestservice = metodosKhipu.ObtenerKhipuChilePendingCurrentDayBalances(Convert.ToString(rutEmpresa), Convert.ToString(cuenta), Convert.ToString(currency));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuChilePendingCurrentTransactions")
                                    {
                                        respuestarestservice = metodosKhipu.ObtenerPendingCurrentTrasactionChile(Convert.ToString(rutEmpresa), Convert.ToString(cuenta), Convert.ToString(currency));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuSantanderBookedRangeTransactions")
                                    {
                                        // Booked-range calls for Santander, Scotiabank and the
                                        // international branch pass the literal
                                        // "KhipuChileBookedRangeTransactions" as their last
                                        // argument, the same as the Chile call.
                                        respuestarestservice = metodosKhipu.ObtenerBookedRangeTransactionsSantander(Convert.ToString(rutEmpresa), Convert.ToString(cuenta), Convert.ToString(fechaInicio), Convert.ToString(fechaTermino), "KhipuChileBookedRangeTransactions");


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuSantanderPendingCurrentBalances")
                                    {
                                        // Santander pending calls take only the RUT and the
                                        // account.
                                        respuestarestservice = metodosKhipu.ObtenerKhipuPendingCurrentBalancesSantander(Convert.ToString(rutEmpresa), Convert.ToString(cuenta));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuSantanderPendingCurrentTransactions")
                                    {
                                        respuestarestservice = metodosKhipu.ObtenerPendingCurrentTrasactionSantander(Convert.ToString(rutEmpresa), Convert.ToString(cuenta));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuScotiabankBookedRangeTransactions")
                                    {
                                        respuestarestservice = metodosKhipu.ObtenerBookedRangeTransactionsScotiabank(Convert.ToString(rutEmpresa), Convert.ToString(cuenta), Convert.ToString(fechaInicio), Convert.ToString(fechaTermino), "KhipuChileBookedRangeTransactions");


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuScotiabankPendingCurrentBalances")
                                    {
                                        // Scotiabank pending calls also take only the RUT and the
                                        // account.
                                        respuestarestservice = metodosKhipu.ObtenerKhipuPendingCurrentBalancesScotiabank(Convert.ToString(rutEmpresa), Convert.ToString(cuenta));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuScotiabankPendingCurrentTransactions")
                                    {
                                        respuestarestservice = metodosKhipu.ObtenerPendingCurrentTrasactionScotiabank(Convert.ToString(rutEmpresa), Convert.ToString(cuenta));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuInternacionalBookedRangeTransactions")
                                    {
                                        respuestarestservice = metodosKhipu.ObtenerBookedRangeTransactionsInternacional(Convert.ToString(rutEmpresa), Convert.ToString(cuenta), Convert.ToString(fechaInicio), Convert.ToString(fechaTermino), "KhipuChileBookedRangeTransactions");


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuInternacionalPendingCurrentBalances")
                                    {
                                        // The international pending calls follow the same
                                        // two-argument form.
                                        respuestarestservice = metodosKhipu.ObtenerKhipuPendingCurrentBalancesInternacional(Convert.ToString(rutEmpresa), Convert.ToString(cuenta));


                                    }
                                    else if (Convert.ToString(metodo) == "KhipuInternacionalPendingCurrentTransactions")
                                    {
                                        respuestarestservice = metodosKhipu.ObtenerPendingCurrentTrasactionInternacional(Convert.ToString(rutEmpresa), Convert.ToString(cuenta));
                                       
                                    }
                                    // Success means the response contains "Ok" anywhere,
                                    // case-sensitive. An empty response from an unmatched method
                                    // counts as failure.
                                    if (respuestarestservice.Contains("Ok"))
                                    {
                                        // Code 6 logs success with the row's stored RUT.
                                        _backgroundWorker.ReportProgress(6, dr["RutEmpresa"]);
                                    }
                                    else
                                    {
                                        _backgroundWorker.ReportProgress(3, dr["RutEmpresa"]);
                                    }

                                }
                                catch
                                {
                                    // Any exception for this account, including the RUT regrouping
                                    // on a short RUT, logs code 3 with the row's stored RUT, and
                                    // the loop continues.
                                    _backgroundWorker.ReportProgress(3, dt.Rows[i]["RutEmpresa"]);
                                }

                                #endregion

                                #region "Se controla la cancelacion del proceso"
                                // Checked after each account, so a stop ends the pass between
                                // accounts and skips the rest.
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    // Libera los recursos asociados con el Timer
                                    timer.Dispose();
                                    e.Cancel = true;
                                    // The caption is set through Invoke because this runs on the
                                    // worker thread. Code 12 is then reported while the worker is
                                    // still busy, so it reaches the log.
                                    Invoke(new MethodInvoker(() => btnPrinIniciar.Text = "Iniciar"));
                                    _backgroundWorker.ReportProgress(12);

                                    return;
                                }

                                // The second check covers CancelAsync, which sets
                                // CancellationPending rather than the token.
                                if (_backgroundWorker.CancellationPending)
                                {
                                    // Libera los recursos asociados con el Timer
                                    timer.Dispose();
                                    e.Cancel = true; Invoke(new MethodInvoker(() => btnPrinIniciar.Text = "Iniciar"));
                                    _backgroundWorker.ReportProgress(12);

                                    return;
                                }
                                #endregion

                            }


                        }
                        else
                        {

                            // Code 18 logs that no account was due this minute.
                            _backgroundWorker.ReportProgress(18);

                            // With nothing due, cancellation is still checked once per minute.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                // Libera los recursos asociados con el Timer
                                timer.Dispose();
                                e.Cancel = true;
                                Invoke(new MethodInvoker(() => btnPrinIniciar.Text = "Iniciar"));
                                _backgroundWorker.ReportProgress(12);

                                return;
                            }

                            // Same exit for CancellationPending.
                            if (_backgroundWorker.CancellationPending)
                            {
                                // Libera los recursos asociados con el Timer
                                timer.Dispose();
                                Invoke(new MethodInvoker(() => btnPrinIniciar.Text = "Iniciar"));
                                e.Cancel = true; _backgroundWorker.ReportProgress(12);

                                return;
                            }



                        }

                        #endregion

                    }

                    // Sleeps until the next minute begins. For example, finishing at second 12
                    // gives (60 - 12) * 1000 = 48000 ms; finishing within second 0 gives 60000 ms.
                    // A wake that lands a little before second 0 is caught by the check at the top
                    // of the loop.
                    int segundoSincronizacion = (60 - DateTime.Now.Second) * 1000;

                    // During this sleep the thread cannot see a stop request, which adds to how
                    // long stopping takes.
                    Thread.Sleep(segundoSincronizacion);
                }
            }
        }
        #endregion

        #region "Manejo de errores de datos en la grilla"
        /// <summary>
        /// Because this handler exists, the grid does not show its default error dialog. For
        /// combo-box columns, a value missing from the item list is let through instead of holding
        /// the user in the cell.
        /// </summary>
        private void dgvConfSusc_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Si el campo es un DataGridViewComboBoxColumn, se ignora el error
            if (dgvConfSusc.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn)
            {
                // Errors in text columns are left as the grid reports them.
                e.Cancel = false; // Permite continuar con la entrada de datos
            }
        }
        #endregion

        #region "Eventos en los botones de la pestaña Configuraciones"
        /// <summary>
        /// Returns to the main tab. Windows Forms keeps a form at least as large as MinimumSize, so
        /// the requested 782 by 343 ends up at 861 by 601.
        /// </summary>
        private void btnConfSalir_Click(object sender, EventArgs e)
        {
            this.Size = new Size(782, 343);
            // Changing the tab raises SelectedIndexChanged, which already resizes and calls
            // limpiar.
            tcPrincipal.SelectedIndex = 0;
            // A second clear right after the tab handler's own clear; it finds nothing left.
            limpiar();

        }
        #endregion

        #region"Botones de Accion Limpiar"

        /// <summary>
        /// Clears on mouse release as well as on Click, so one click clears twice.
        /// </summary>
        private void BtnLimpiar_MouseUp(object sender, MouseEventArgs e)
        {
            limpiar();
        }
        #endregion

        #region"Método para eliminar filas seleccionadas"
        /// <summary>
        /// Deletes the first selected row after confirmation, both from the grid and from the
        /// database through sp_KhipuConfiguracionDelete. Returns the row's cell values keyed by
        /// column name, or an empty dictionary when nothing was selected or the user said no.
        /// </summary>
        private Dictionary<string, object> EliminarFilaSeleccionada(DataGridView dataGridView)
        {
            // Diccionario para guardar los valores de la fila eliminada
            Dictionary<string, object> filaEliminada = new Dictionary<string, object>();

            // Verifica si hay una fila seleccionada
            if (dataGridView.SelectedRows.Count > 0)
            {
                // Obtiene la fila seleccionada
                DataGridViewRow filaSeleccionada = dataGridView.SelectedRows[0];

                // Recorre todas las celdas de la fila para guardar los valores antes de eliminar
                foreach (DataGridViewCell celda in filaSeleccionada.Cells)
                {
                    // Values are captured before removal, because the cells are gone once the row
                    // leaves the grid.
                    filaEliminada[celda.OwningColumn.Name] = celda.Value;
                }

                // Confirmación antes de eliminar
                DialogResult resultado = MessageBox.Show("¿Está seguro que desea borrar la línea seleccionada?", "Confirmar borrado", MessageBoxButtons.YesNo);

                // Only Yes deletes; No leaves the grid and the database untouched.
                if (resultado == DialogResult.Yes)
                {
                    // A row never saved has an empty Id cell, and Convert.ToInt32 of null is 0, so
                    // id 0 is sent to the procedure.
                    int value = 0;


                    // Obtiene el valor de Id

                    value = Convert.ToInt32(filaSeleccionada.Cells[0].Value);


                    // Elimina la fila seleccionada visualmente
                    dataGridView.Rows.Remove(filaSeleccionada);

                    // The grid row is already gone at this point, so a database failure leaves the
                    // grid and the table out of step until the next reload.
                    Conexion conexion = new Conexion();


                    // The id is sent as a string parameter.
                    DataTable dt = conexion.ObtenerDataTable("sp_KhipuConfiguracionDelete", Config.ConfiguracionGlobal.contraseña,
                    Config.ConfiguracionGlobal.instancia,
                    Config.ConfiguracionGlobal.bd,
                    Config.ConfiguracionGlobal.usuario
                    , new List<SqlParameter>{
                        new SqlParameter("@id",  Convert.ToString(value))
                        },
                    CommandType.StoredProcedure
                    );
                    // Code 16 reaches the log only while the worker is busy, because the handler
                    // ignores codes when it is not.
                    if (dt.Rows.Count > 0)
                    {

                        _backgroundWorker.ReportProgress(16);
                    }
                }

                else
                {
                    // Si se cancela la eliminación, limpiar el diccionario
                    filaEliminada.Clear();
                }
            }

            // Deleting removes only the selected grid row; the other six rows of a weekly account
            // stay in the database.
            return filaEliminada; // Retorna el diccionario con los valores de la fila eliminada
        }

        #endregion
        #region "Evento de pulsación de teclas"
        /// <summary>
        /// Delete with at least one selected row removes the first selected row through
        /// EliminarFilaSeleccionada.
        /// </summary>
        private void dgvConfSusc_KeyDown(object sender, KeyEventArgs e)
        {
            // Detecta si se presionó la tecla "Delete"
            if (e.KeyCode == Keys.Delete && dgvConfSusc.SelectedRows.Count > 0)
            {
                // Marking the key handled stops the grid from acting on Delete itself.
                e.Handled = true; // Evita que el evento se propague y active comportamientos predeterminados
                                  // Llama a la función para eliminar la fila y obtener los valores eliminados
                EliminarFilaSeleccionada(dgvConfSusc);
            }
        }
        #endregion

        #region "Evento que se activa cuando el valor de una celda cambia"
        /// <summary>
        /// Colors a cell green when its column is named cboConfSuscEstado and its value is
        /// "Activo", and red for any other value; other columns are left alone.
        /// </summary>
        private void dgvConfSusc_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Verifica si la celda que cambió pertenece a la columna "cboConfSuscEstado"
            if (dgvConfSusc.Columns[e.ColumnIndex].Name == "cboConfSuscEstado")
            {
                // Accede al valor de la celda
                if (dgvConfSusc.Rows[e.RowIndex].Cells["cboConfSuscEstado"].Value.ToString() == "Activo")
                {
                    // Cambia el color de fondo de la celda
                    dgvConfSusc.Rows[e.RowIndex].Cells["cboConfSuscEstado"].Style.BackColor = Color.Green;
                }
                else
                {
                    // Any value other than "Activo" gets red.
                    dgvConfSusc.Rows[e.RowIndex].Cells["cboConfSuscEstado"].Style.BackColor = Color.Red;
                }
            }
        }
        #endregion

        #region "Evento que se activa el borrar filas del datagrid"

        /// <summary>
        /// After rows are removed, recomputes Semanal for every remaining row with the same
        /// seven-or-more rule the loads use, so removing one row of a weekly group turns the
        /// remaining six to NO.
        /// </summary>
        private void dgvConfSusc_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Verifica si hay filas a considerar
            for (int i = 0; i < dgvConfSusc.Rows.Count; i++)
            {
                // Includes the placeholder row, whose empty cells are skipped just below.
                var row = dgvConfSusc.Rows[i];

                // Rows missing RUT, method or account are neither updated nor, in the count below,
                // matched.
                if (row.Cells["dgvConfSuscRutEmpresa"].Value == null || row.Cells["dgvConfSuscMetodo"].Value == null||row.Cells["dgvConfSuscCuenta"].Value==null)
                    continue;

                // These three texts define the group the count looks for.
                string valueToCheck = row.Cells["dgvConfSuscRutEmpresa"].Value.ToString();
                string method = row.Cells["dgvConfSuscMetodo"].Value.ToString();
                string account = row.Cells["dgvConfSuscCuenta"].Value.ToString();

                // Calcula el número de registros con la lógica combinada
                int count = dgvConfSusc.Rows.Cast<DataGridViewRow>()
                    .Count(r => r.Cells["dgvConfSuscRutEmpresa"].Value != null &&
                                r.Cells["dgvConfSuscRutEmpresa"].Value.ToString() == valueToCheck &&
                                r.Cells["dgvConfSuscMetodo"].Value != null &&
                                r.Cells["dgvConfSuscMetodo"].Value.ToString() == method &&
                                r.Cells["dgvConfSuscCuenta"].Value != null &&
                                r.Cells["dgvConfSuscCuenta"].Value.ToString()==account
                                );

                // Actualiza la columna "dgvConfSuscSemanal" con el resultado
                row.Cells["dgvConfSuscSemanal"].Value = count >= 7 ? "SI" : "NO";
            }
        }

        private void dgvConfSusc_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {

        }




        #endregion

        #region "Evento al momento de cerrar el formulario"

        /// <summary>
        /// Closing is allowed only while the caption reads "Iniciar", and then only after
        /// confirmation. Both "Detener" and "Deteniendo" block it, so a running worker must be
        /// stopped first.
        /// </summary>
        private void Vigia_FormClosing(object sender, FormClosingEventArgs e)
        
        {

            // The caption is the run state here too, so a stop still draining keeps the form open.
            if (btnPrinIniciar.Text == "Iniciar")
            {
                
                // A Yes lets the close continue.
                DialogResult result = MessageBox.Show("¿Está seguro que desea cerrar?", "Confirmar cierre", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                // A No cancels the close.
                if (result == DialogResult.No)
                {
                    // Si el usuario elige "No", cancelamos el cierre
                    e.Cancel = true;
                }
            }
            else
            {
                // Shown for both the running and the stopping captions.
                MessageBox.Show("El vigia se encuentra en uso,detenga el proceso e intentelo nuevamente",
                                "Alerta", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                // Cancelling keeps the form and the worker alive.
                e.Cancel = true;
            }


        }

        #endregion
        #region "Variables del BackGroundWorker"
        /// <summary>
        /// Created once in the constructor and reused for every run. RunWorkerAsync is guarded by
        /// IsBusy because a busy worker cannot be started again.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Replaced at the start of each DoWork run and cancelled by the stop click. It is null
        /// until the first run starts.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;

        #endregion
    }

}
