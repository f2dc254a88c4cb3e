/*
 * Shows the setup window and mirrors a FensterViewModel into it. The constructor builds the fixed
 * 640×360 borderless layout. When a model is given, it then sets the logo and subscribes one
 * handler per model event, and each handler copies a single model property onto its control. The
 * close button does not close the form; it only sets the model's AktionAbgebrochen flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using IxveNor.Setup.Engine.Controls;
using IxveNor.Setup.Engine.FormModels;

namespace IxveNor.Setup.Engine.Forms
{
    public class Fenster: Form
    {
        public FensterViewModel Model { get; set; }

        #region WindowsFormsDesigner

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel;
        private FortschrittsAnzeige fortschrittsAnzeige;
        private Panel panelInhalt;
        private Label labelStatus;
        private Label labelUeberschrift;
        private Panel panelLogo;
        private Button buttonSchliessen;

        #endregion

        #region Konstruktor

        public Fenster(FensterViewModel fensterModel)
        {

            Model = fensterModel;

            // Called before the controls are created so that they pick up visual styles.
            Application.EnableVisualStyles();

            InitializeComponent();

            // Without a model no handlers are attached, and the window keeps its designer
            // defaults.
            if(Model != null)
            {
                panelLogo.BackgroundImage = Model.Logo;
                panelLogo.BackgroundImageLayout = ImageLayout.Center;

                Model = fensterModel;

                Model.HeaderTextGeaendert += HeaderTextGeaendert;
                Model.StatusTextGeaendert += StatusTextGeaendert;
                Model.FortschrittAnzeigenGeaendert += FortschrittAnzeigenGeaendert;
                Model.FortschrittWertGeaendert += FortschrittWertGeaendert;
                Model.NurFortschrittAnimationGeaendert += NurFortschrittAnimationGeaendert;
                Model.ButtonAktivGeaendert += ButtonAktivGeaendert;
                Model.ButtonTextGeaendert += ButtonTextGeaendert;
            }
        }
        #endregion

        #region private Methoden

        private void ButtonTextGeaendert(object sender, EventArgs e)
        {
            buttonSchliessen.Text = Model.ButtonText;
        }

        private void ButtonAktivGeaendert(object sender, EventArgs e)
        {
            buttonSchliessen.Enabled = Model.ButtonAktiv;
            // The disabled button is greyed with the same grey as the progress bar frame.
            buttonSchliessen.BackColor = Model.ButtonAktiv
                ? Color.FromArgb(255, 0, 159, 218)
                : Color.FromArgb(255, 170, 170, 170);
        }

        private void NurFortschrittAnimationGeaendert(object sender, EventArgs e)
        {
            // Switching to Fortlaufend starts the bar's animation, and switching back redraws the
            // stored percentage.
            fortschrittsAnzeige.Stil = Model.NurFortschrittAnimation ? FortschrittStil.Fortlaufend : FortschrittStil.Prozent;
        }

        private void FortschrittWertGeaendert(object sender, EventArgs e)
        {
            // The control clamps the value to 0–100 and ignores it in Fortlaufend style.
            fortschrittsAnzeige.AktuellerWert = Model.FortschrittWert;
        }

        private void FortschrittAnzeigenGeaendert(object sender, EventArgs e)
        {
            fortschrittsAnzeige.Visible = Model.FortschrittAnzeigen;
        }

        private void StatusTextGeaendert(object sender, EventArgs e)
        {
            labelStatus.Text = Model.StatusText;
        }

        private void HeaderTextGeaendert(object sender, EventArgs e)
        {
            labelUeberschrift.Text = Model.HeaderText;
        }

        private void ButtonKlick(object sender, EventArgs e)
        {
            // Only records the request; whatever reads AktionAbgebrochen decides what happens
            // next.
            Model.AktionAbgebrochen = true;
        }

        #endregion

        #region WindowsFormDesigner

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The table rows hold the logo (70 px), the stretching content with header and status, the
        /// progress bar (40 px), and the close button (40 px) in the 180 px column. The equal
        /// minimum and maximum sizes keep the form fixed.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel = new TableLayoutPanel();
            buttonSchliessen = new Button();
            panelInhalt = new Panel();
            labelStatus = new Label();
            labelUeberschrift = new Label();
            panelLogo = new Panel();
            fortschrittsAnzeige = new FortschrittsAnzeige();
            tableLayoutPanel.SuspendLayout();
            panelInhalt.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.BackColor = Color.White;
            tableLayoutPanel.ColumnCount = 5;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 180F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel.Controls.Add(buttonSchliessen, 3, 6);
            tableLayoutPanel.Controls.Add(panelInhalt, 1, 2);
            tableLayoutPanel.Controls.Add(panelLogo, 0, 0);
            tableLayoutPanel.Controls.Add(fortschrittsAnzeige, 1, 4);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(3, 3);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.RowCount = 8;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 70F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 15F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            tableLayoutPanel.Size = new Size(634, 354);
            tableLayoutPanel.TabIndex = 1;
            // 
            // buttonSchliessen
            // 
            buttonSchliessen.BackColor = Color.FromArgb(0, 159, 218);
            buttonSchliessen.Dock = DockStyle.Fill;
            buttonSchliessen.FlatStyle = FlatStyle.Flat;
            buttonSchliessen.Font = new Font("Segoe UI", 16F);
            buttonSchliessen.ForeColor = Color.White;
            buttonSchliessen.Location = new Point(444, 304);
            buttonSchliessen.Margin = new Padding(0);
            buttonSchliessen.Name = "buttonSchliessen";
            buttonSchliessen.Size = new Size(180, 40);
            buttonSchliessen.TabIndex = 3;
            buttonSchliessen.UseVisualStyleBackColor = true;
            buttonSchliessen.Click += ButtonKlick;
            // 
            // panelInhalt
            // 
            tableLayoutPanel.SetColumnSpan(panelInhalt, 3);
            panelInhalt.Controls.Add(labelStatus);
            panelInhalt.Controls.Add(labelUeberschrift);
            panelInhalt.Dock = DockStyle.Fill;
            panelInhalt.Location = new Point(13, 78);
            panelInhalt.Name = "panelInhalt";
            panelInhalt.Size = new Size(608, 163);
            panelInhalt.TabIndex = 10;
            // 
            // labelStatus
            // 
            labelStatus.Dock = DockStyle.Bottom;
            labelStatus.Location = new Point(0, 97);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new Size(608, 66);
            labelStatus.TabIndex = 1;
            // 
            // labelUeberschrift
            // 
            labelUeberschrift.Dock = DockStyle.Top;
            labelUeberschrift.Font = new Font("Segoe UI", 16F);
            labelUeberschrift.Location = new Point(0, 0);
            labelUeberschrift.Name = "labelUeberschrift";
            labelUeberschrift.Size = new Size(608, 77);
            labelUeberschrift.TabIndex = 0;
            // 
            // panelLogo
            // 
            panelLogo.BackColor = Color.FromArgb(0, 159, 218);
            tableLayoutPanel.SetColumnSpan(panelLogo, 5);
            panelLogo.Dock = DockStyle.Fill;
            panelLogo.Location = new Point(0, 0);
            panelLogo.Margin = new Padding(0);
            panelLogo.Name = "panelLogo";
            panelLogo.Size = new Size(634, 70);
            panelLogo.TabIndex = 11;
            // 
            // fortschrittsAnzeige
            // 
            fortschrittsAnzeige.AktuellerWert = 0D;
            fortschrittsAnzeige.BackColor = Color.FromArgb(0, 159, 218);
            tableLayoutPanel.SetColumnSpan(fortschrittsAnzeige, 3);
            fortschrittsAnzeige.Dock = DockStyle.Fill;
            fortschrittsAnzeige.Location = new Point(12, 251);
            fortschrittsAnzeige.Margin = new Padding(2);
            fortschrittsAnzeige.Name = "fortschrittsAnzeige";
            fortschrittsAnzeige.Size = new Size(610, 36);
            fortschrittsAnzeige.Stil = FortschrittStil.Prozent;
            fortschrittsAnzeige.TabIndex = 12;
            // 
            // Fenster
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(0, 159, 218);
            ClientSize = new Size(640, 360);
            ControlBox = false;
            Controls.Add(tableLayoutPanel);
            Font = new Font("Segoe UI", 12F);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(4);
            MaximizeBox = false;
            MaximumSize = new Size(640, 360);
            MinimizeBox = false;
            MinimumSize = new Size(640, 360);
            Name = "Fenster";
            Padding = new Padding(3);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Fenster";
            TopMost = true;
            tableLayoutPanel.ResumeLayout(false);
            panelInhalt.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion
    }
}
