namespace VigiaKhipu
{
    partial class Vigia
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Vigia));
            this.panel11 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.rtbPrinLog = new System.Windows.Forms.RichTextBox();
            this.panel13 = new System.Windows.Forms.Panel();
            this.tcPrincipal = new System.Windows.Forms.TabControl();
            this.tpPrincipal = new System.Windows.Forms.TabPage();
            this.panel7 = new System.Windows.Forms.Panel();
            this.btnPrinModoMonitor = new System.Windows.Forms.Button();
            this.btnPrinIniciar = new System.Windows.Forms.Button();
            this.tpConfiguraciones = new System.Windows.Forms.TabPage();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel12 = new System.Windows.Forms.Panel();
            this.panel15 = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.dgvConfSusc = new System.Windows.Forms.DataGridView();
            this.dgvConfSuscId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvConfSuscRutEmpresa = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvConfSuscDia = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgvConfSuscHora = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgvConfSuscSemanal = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgvConfSuscOnDemant = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgvConfSuscHabilitado = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgvConfSuscCmbCurrency = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dgvConfSuscFecIni = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvConfSuscFecFin = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvConfSuscCuenta = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvConfSuscMetodo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.BtnLimpiar = new System.Windows.Forms.Button();
            this.btnConfSalir = new System.Windows.Forms.Button();
            this.btnConfGuar = new System.Windows.Forms.Button();
            this.cmbConfInstancias = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panel11.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel13.SuspendLayout();
            this.tcPrincipal.SuspendLayout();
            this.tpPrincipal.SuspendLayout();
            this.panel7.SuspendLayout();
            this.tpConfiguraciones.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel12.SuspendLayout();
            this.panel15.SuspendLayout();
            this.panel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConfSusc)).BeginInit();
            this.panel4.SuspendLayout();
            this.panel6.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel11
            // 
            this.panel11.Controls.Add(this.panel3);
            this.panel11.Controls.Add(this.panel13);
            this.panel11.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel11.Location = new System.Drawing.Point(0, 0);
            this.panel11.Margin = new System.Windows.Forms.Padding(2);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(845, 562);
            this.panel11.TabIndex = 2;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.rtbPrinLog);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 373);
            this.panel3.Margin = new System.Windows.Forms.Padding(2);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(845, 189);
            this.panel3.TabIndex = 3;
            // 
            // rtbPrinLog
            // 
            this.rtbPrinLog.BackColor = System.Drawing.Color.White;
            this.rtbPrinLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbPrinLog.Font = new System.Drawing.Font("Consolas", 8F);
            this.rtbPrinLog.Location = new System.Drawing.Point(0, 0);
            this.rtbPrinLog.Margin = new System.Windows.Forms.Padding(2);
            this.rtbPrinLog.Name = "rtbPrinLog";
            this.rtbPrinLog.ReadOnly = true;
            this.rtbPrinLog.Size = new System.Drawing.Size(845, 189);
            this.rtbPrinLog.TabIndex = 0;
            this.rtbPrinLog.Text = "";
            // 
            // panel13
            // 
            this.panel13.Controls.Add(this.tcPrincipal);
            this.panel13.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel13.Location = new System.Drawing.Point(0, 0);
            this.panel13.Margin = new System.Windows.Forms.Padding(2);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(845, 373);
            this.panel13.TabIndex = 2;
            // 
            // tcPrincipal
            // 
            this.tcPrincipal.Controls.Add(this.tpPrincipal);
            this.tcPrincipal.Controls.Add(this.tpConfiguraciones);
            this.tcPrincipal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcPrincipal.Location = new System.Drawing.Point(0, 0);
            this.tcPrincipal.Margin = new System.Windows.Forms.Padding(2);
            this.tcPrincipal.Name = "tcPrincipal";
            this.tcPrincipal.SelectedIndex = 0;
            this.tcPrincipal.Size = new System.Drawing.Size(845, 373);
            this.tcPrincipal.TabIndex = 0;
            this.tcPrincipal.SelectedIndexChanged += new System.EventHandler(this.tcPrincipal_SelectedIndexChanged);
            // 
            // tpPrincipal
            // 
            this.tpPrincipal.Controls.Add(this.panel7);
            this.tpPrincipal.Location = new System.Drawing.Point(4, 22);
            this.tpPrincipal.Margin = new System.Windows.Forms.Padding(2);
            this.tpPrincipal.Name = "tpPrincipal";
            this.tpPrincipal.Padding = new System.Windows.Forms.Padding(2);
            this.tpPrincipal.Size = new System.Drawing.Size(837, 347);
            this.tpPrincipal.TabIndex = 1;
            this.tpPrincipal.Text = "Principal";
            this.tpPrincipal.UseVisualStyleBackColor = true;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.btnPrinModoMonitor);
            this.panel7.Controls.Add(this.btnPrinIniciar);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel7.Location = new System.Drawing.Point(2, 2);
            this.panel7.Margin = new System.Windows.Forms.Padding(2);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(833, 343);
            this.panel7.TabIndex = 3;
            // 
            // btnPrinModoMonitor
            // 
            this.btnPrinModoMonitor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrinModoMonitor.Location = new System.Drawing.Point(686, 14);
            this.btnPrinModoMonitor.Margin = new System.Windows.Forms.Padding(2);
            this.btnPrinModoMonitor.Name = "btnPrinModoMonitor";
            this.btnPrinModoMonitor.Size = new System.Drawing.Size(125, 27);
            this.btnPrinModoMonitor.TabIndex = 0;
            this.btnPrinModoMonitor.Text = "Modo Monitor";
            this.btnPrinModoMonitor.UseVisualStyleBackColor = true;
            this.btnPrinModoMonitor.Click += new System.EventHandler(this.btnPrinModoMonitor_Click_1);
            // 
            // btnPrinIniciar
            // 
            this.btnPrinIniciar.Location = new System.Drawing.Point(10, 14);
            this.btnPrinIniciar.Margin = new System.Windows.Forms.Padding(2);
            this.btnPrinIniciar.Name = "btnPrinIniciar";
            this.btnPrinIniciar.Size = new System.Drawing.Size(125, 27);
            this.btnPrinIniciar.TabIndex = 0;
            this.btnPrinIniciar.Text = "Iniciar";
            this.btnPrinIniciar.UseVisualStyleBackColor = true;
            this.btnPrinIniciar.Click += new System.EventHandler(this.btnPrinIniciar_Click);
            // 
            // tpConfiguraciones
            // 
            this.tpConfiguraciones.Controls.Add(this.panel5);
            this.tpConfiguraciones.Location = new System.Drawing.Point(4, 22);
            this.tpConfiguraciones.Margin = new System.Windows.Forms.Padding(2);
            this.tpConfiguraciones.Name = "tpConfiguraciones";
            this.tpConfiguraciones.Padding = new System.Windows.Forms.Padding(2);
            this.tpConfiguraciones.Size = new System.Drawing.Size(837, 347);
            this.tpConfiguraciones.TabIndex = 2;
            this.tpConfiguraciones.Text = "Configuraciones";
            this.tpConfiguraciones.UseVisualStyleBackColor = true;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.panel12);
            this.panel5.Controls.Add(this.panel6);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(2, 2);
            this.panel5.Margin = new System.Windows.Forms.Padding(2);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(833, 343);
            this.panel5.TabIndex = 0;
            // 
            // panel12
            // 
            this.panel12.Controls.Add(this.panel15);
            this.panel12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel12.Location = new System.Drawing.Point(183, 0);
            this.panel12.Margin = new System.Windows.Forms.Padding(2);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(650, 343);
            this.panel12.TabIndex = 1;
            // 
            // panel15
            // 
            this.panel15.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel15.Controls.Add(this.panel8);
            this.panel15.Controls.Add(this.panel4);
            this.panel15.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel15.Location = new System.Drawing.Point(0, 2);
            this.panel15.Margin = new System.Windows.Forms.Padding(2);
            this.panel15.Name = "panel15";
            this.panel15.Size = new System.Drawing.Size(650, 341);
            this.panel15.TabIndex = 8;
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.dgvConfSusc);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel8.Location = new System.Drawing.Point(0, 14);
            this.panel8.Margin = new System.Windows.Forms.Padding(2);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(648, 325);
            this.panel8.TabIndex = 9;
            // 
            // dgvConfSusc
            // 
            this.dgvConfSusc.AllowUserToDeleteRows = false;
            this.dgvConfSusc.AllowUserToResizeColumns = false;
            this.dgvConfSusc.AllowUserToResizeRows = false;
            this.dgvConfSusc.BackgroundColor = System.Drawing.Color.White;
            this.dgvConfSusc.BorderStyle = System.Windows.Forms.BorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvConfSusc.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvConfSusc.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConfSusc.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dgvConfSuscId,
            this.dgvConfSuscRutEmpresa,
            this.dgvConfSuscDia,
            this.dgvConfSuscHora,
            this.dgvConfSuscSemanal,
            this.dgvConfSuscOnDemant,
            this.dgvConfSuscHabilitado,
            this.dgvConfSuscCmbCurrency,
            this.dgvConfSuscFecIni,
            this.dgvConfSuscFecFin,
            this.dgvConfSuscCuenta,
            this.dgvConfSuscMetodo});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvConfSusc.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgvConfSusc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvConfSusc.GridColor = System.Drawing.Color.Gainsboro;
            this.dgvConfSusc.Location = new System.Drawing.Point(0, 0);
            this.dgvConfSusc.Margin = new System.Windows.Forms.Padding(2);
            this.dgvConfSusc.Name = "dgvConfSusc";
            this.dgvConfSusc.RowHeadersVisible = false;
            this.dgvConfSusc.RowHeadersWidth = 51;
            this.dgvConfSusc.RowTemplate.Height = 24;
            this.dgvConfSusc.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvConfSusc.Size = new System.Drawing.Size(648, 325);
            this.dgvConfSusc.TabIndex = 7;
            this.dgvConfSusc.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvConfSusc_CellValueChanged);
            this.dgvConfSusc.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvConfSusc_DataError);
            this.dgvConfSusc.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvConfSusc_RowsAdded);
            this.dgvConfSusc.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvConfSusc_RowsRemoved);
            this.dgvConfSusc.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvConfSusc_KeyDown);
            // 
            // dgvConfSuscId
            // 
            this.dgvConfSuscId.HeaderText = "Id";
            this.dgvConfSuscId.Name = "dgvConfSuscId";
            this.dgvConfSuscId.Visible = false;
            // 
            // dgvConfSuscRutEmpresa
            // 
            this.dgvConfSuscRutEmpresa.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dgvConfSuscRutEmpresa.HeaderText = "Rut Empresa";
            this.dgvConfSuscRutEmpresa.MinimumWidth = 50;
            this.dgvConfSuscRutEmpresa.Name = "dgvConfSuscRutEmpresa";
            this.dgvConfSuscRutEmpresa.Width = 93;
            // 
            // dgvConfSuscDia
            // 
            this.dgvConfSuscDia.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dgvConfSuscDia.FillWeight = 50F;
            this.dgvConfSuscDia.HeaderText = "Dia";
            this.dgvConfSuscDia.MinimumWidth = 6;
            this.dgvConfSuscDia.Name = "dgvConfSuscDia";
            this.dgvConfSuscDia.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvConfSuscDia.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dgvConfSuscDia.Width = 48;
            // 
            // dgvConfSuscHora
            // 
            this.dgvConfSuscHora.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dgvConfSuscHora.HeaderText = "Hora";
            this.dgvConfSuscHora.MinimumWidth = 6;
            this.dgvConfSuscHora.Name = "dgvConfSuscHora";
            this.dgvConfSuscHora.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvConfSuscHora.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dgvConfSuscHora.Width = 55;
            // 
            // dgvConfSuscSemanal
            // 
            this.dgvConfSuscSemanal.HeaderText = "Semanal";
            this.dgvConfSuscSemanal.Name = "dgvConfSuscSemanal";
            this.dgvConfSuscSemanal.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvConfSuscSemanal.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dgvConfSuscOnDemant
            // 
            this.dgvConfSuscOnDemant.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dgvConfSuscOnDemant.HeaderText = "OnDemant";
            this.dgvConfSuscOnDemant.MinimumWidth = 6;
            this.dgvConfSuscOnDemant.Name = "dgvConfSuscOnDemant";
            this.dgvConfSuscOnDemant.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvConfSuscOnDemant.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.dgvConfSuscOnDemant.Width = 83;
            // 
            // dgvConfSuscHabilitado
            // 
            this.dgvConfSuscHabilitado.HeaderText = "Habilitado";
            this.dgvConfSuscHabilitado.Name = "dgvConfSuscHabilitado";
            this.dgvConfSuscHabilitado.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvConfSuscHabilitado.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dgvConfSuscCmbCurrency
            // 
            this.dgvConfSuscCmbCurrency.HeaderText = "Currency";
            this.dgvConfSuscCmbCurrency.Name = "dgvConfSuscCmbCurrency";
            this.dgvConfSuscCmbCurrency.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // dgvConfSuscFecIni
            // 
            this.dgvConfSuscFecIni.HeaderText = "F.Inicial";
            this.dgvConfSuscFecIni.Name = "dgvConfSuscFecIni";
            // 
            // dgvConfSuscFecFin
            // 
            this.dgvConfSuscFecFin.HeaderText = "F.Fin";
            this.dgvConfSuscFecFin.Name = "dgvConfSuscFecFin";
            // 
            // dgvConfSuscCuenta
            // 
            this.dgvConfSuscCuenta.HeaderText = "Cuenta";
            this.dgvConfSuscCuenta.Name = "dgvConfSuscCuenta";
            // 
            // dgvConfSuscMetodo
            // 
            this.dgvConfSuscMetodo.HeaderText = "Metodo";
            this.dgvConfSuscMetodo.Name = "dgvConfSuscMetodo";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.label5);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(2);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(648, 14);
            this.panel4.TabIndex = 8;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(0, 0);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(79, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "  Suscripciones";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.BtnLimpiar);
            this.panel6.Controls.Add(this.btnConfSalir);
            this.panel6.Controls.Add(this.btnConfGuar);
            this.panel6.Controls.Add(this.cmbConfInstancias);
            this.panel6.Controls.Add(this.label4);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel6.Location = new System.Drawing.Point(0, 0);
            this.panel6.Margin = new System.Windows.Forms.Padding(2);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(183, 343);
            this.panel6.TabIndex = 0;
            // 
            // BtnLimpiar
            // 
            this.BtnLimpiar.Location = new System.Drawing.Point(18, 48);
            this.BtnLimpiar.Margin = new System.Windows.Forms.Padding(2);
            this.BtnLimpiar.Name = "BtnLimpiar";
            this.BtnLimpiar.Size = new System.Drawing.Size(138, 31);
            this.BtnLimpiar.TabIndex = 10;
            this.BtnLimpiar.Text = "Limpiar";
            this.BtnLimpiar.UseVisualStyleBackColor = true;
            this.BtnLimpiar.Click += new System.EventHandler(this.BtnLimpiar_Click);
            this.BtnLimpiar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BtnLimpiar_MouseUp);
            // 
            // btnConfSalir
            // 
            this.btnConfSalir.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConfSalir.Location = new System.Drawing.Point(18, 172);
            this.btnConfSalir.Margin = new System.Windows.Forms.Padding(2);
            this.btnConfSalir.Name = "btnConfSalir";
            this.btnConfSalir.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.btnConfSalir.Size = new System.Drawing.Size(138, 31);
            this.btnConfSalir.TabIndex = 13;
            this.btnConfSalir.Text = "Ir a principal";
            this.btnConfSalir.UseVisualStyleBackColor = true;
            this.btnConfSalir.Click += new System.EventHandler(this.btnConfSalir_Click);
            // 
            // btnConfGuar
            // 
            this.btnConfGuar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConfGuar.Location = new System.Drawing.Point(18, 110);
            this.btnConfGuar.Margin = new System.Windows.Forms.Padding(2);
            this.btnConfGuar.Name = "btnConfGuar";
            this.btnConfGuar.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.btnConfGuar.Size = new System.Drawing.Size(138, 31);
            this.btnConfGuar.TabIndex = 14;
            this.btnConfGuar.Text = "         Guardar";
            this.btnConfGuar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConfGuar.UseVisualStyleBackColor = true;
            this.btnConfGuar.Click += new System.EventHandler(this.btnConfGuar_Click);
            // 
            // cmbConfInstancias
            // 
            this.cmbConfInstancias.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbConfInstancias.FormattingEnabled = true;
            this.cmbConfInstancias.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cmbConfInstancias.Location = new System.Drawing.Point(85, 12);
            this.cmbConfInstancias.Margin = new System.Windows.Forms.Padding(2);
            this.cmbConfInstancias.Name = "cmbConfInstancias";
            this.cmbConfInstancias.Size = new System.Drawing.Size(72, 21);
            this.cmbConfInstancias.TabIndex = 9;
            this.cmbConfInstancias.SelectedValueChanged += new System.EventHandler(this.cmbConfInstancias_SelectedValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 15);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(50, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Instancia";
            // 
            // Vigia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(845, 562);
            this.Controls.Add(this.panel11);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimumSize = new System.Drawing.Size(861, 601);
            this.Name = "Vigia";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VIGIA KHIPU";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Vigia_FormClosing);
            this.panel11.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel13.ResumeLayout(false);
            this.tcPrincipal.ResumeLayout(false);
            this.tpPrincipal.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.tpConfiguraciones.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel12.ResumeLayout(false);
            this.panel15.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvConfSusc)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.RichTextBox rtbPrinLog;
        private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.TabControl tcPrincipal;
        private System.Windows.Forms.TabPage tpPrincipal;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Button btnPrinModoMonitor;
        private System.Windows.Forms.Button btnPrinIniciar;
        private System.Windows.Forms.TabPage tpConfiguraciones;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.Panel panel15;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.DataGridView dgvConfSusc;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Button BtnLimpiar;
        private System.Windows.Forms.Button btnConfSalir;
        private System.Windows.Forms.Button btnConfGuar;
        private System.Windows.Forms.ComboBox cmbConfInstancias;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvConfSuscId;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvConfSuscRutEmpresa;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvConfSuscDia;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvConfSuscHora;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvConfSuscSemanal;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvConfSuscOnDemant;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvConfSuscHabilitado;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvConfSuscCmbCurrency;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvConfSuscFecIni;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvConfSuscFecFin;
        private System.Windows.Forms.DataGridViewTextBoxColumn dgvConfSuscCuenta;
        private System.Windows.Forms.DataGridViewComboBoxColumn dgvConfSuscMetodo;
    }
}
