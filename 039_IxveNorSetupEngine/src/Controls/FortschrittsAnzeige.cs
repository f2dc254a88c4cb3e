/*
 * Draws a progress bar from nested panels: a grey 1-pixel frame, a white padded frame, and a white
 * track that holds a blue fill panel. In Prozent style the fill's width follows a value clamped to
 * 0–100. In Fortlaufend style a timer moves a half-width block to the right and wraps it around.
 * The Stil setter, OnResize and OnVisibleChanged decide whether the timer runs, and
 * BerechneAusgabe redraws the fill from the stored value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxveNor.Setup.Engine.Controls
{
    public enum FortschrittStil
    {
        Fortlaufend,
        Prozent
    }

    public class FortschrittsAnzeige : UserControl
    {
        #region Attribute

        private double aktuellerWert;
        /// <summary>
        /// Created stopped; it only runs in Fortlaufend style while the control is visible.
        /// </summary>
        private readonly Timer timer;
        private Panel panelWeis;
        private Panel panelBlau;
        private Panel panelRahmen;
        private Panel panelGrau;
        private FortschrittStil stil = FortschrittStil.Prozent;

        #endregion

        #region Konstruktor

        public FortschrittsAnzeige()
        {
            InitializeComponent();

            timer = new Timer { Interval = 1 };
            timer.Tick += FortlaufendTick;

            timer.Stop();
        }

        #endregion

        #region public Methoden

        public double AktuellerWert
        {
            get { return aktuellerWert; }

            set
            {
                double neuerWert = value;
                // Clamps to the percent range, so 150 becomes 100 and -5 becomes 0.
                if (neuerWert < 0D)
                    neuerWert = 0D;
                else if (neuerWert > 100D)
                    neuerWert = 100D;

                // Values set in Fortlaufend style are dropped, not stored, so the bar shows its
                // last Prozent value when switched back.
                if (Math.Abs(neuerWert - aktuellerWert) > double.Epsilon && stil == FortschrittStil.Prozent)
                {
                    aktuellerWert = neuerWert;
                    BerechneAusgabe();
                }
            }
        }

        public FortschrittStil Stil
        {
            get { return stil; }

            set
            {
                stil = value;
                if (stil == FortschrittStil.Fortlaufend)
                    StarteTimer();
                else
                {
                    timer.Stop();
                    BerechneAusgabe();
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            panelBlau.Height = Height - Padding.Top - Padding.Bottom;
            panelBlau.Top = Padding.Top;

            // Fortlaufend keeps the moving block at half the track width instead of computing a
            // percentage.
            if (Stil == FortschrittStil.Prozent)
                BerechneAusgabe();
            else
                panelBlau.Width = panelWeis.Width / 2;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            timer.Enabled = Visible && Stil == FortschrittStil.Fortlaufend;
        }

        private void StarteTimer()
        {
            panelBlau.Width = panelWeis.Width / 2;
            // Starts the block fully left of the track so that it slides in.
            panelBlau.Left = -panelBlau.Width;
            timer.Start();
        }

        #endregion

        #region private Methoden

        private void BerechneAusgabe()
        {
            if (Stil != FortschrittStil.Prozent)
                return;

            double breite = panelWeis.Width;
            panelBlau.Location = new Point(0, 0);
            // Banker's rounding: a 744-pixel track at 50 gives 372, and a 25-pixel track at 50
            // gives 12.5, which rounds to 12.
            panelBlau.Width = (int)Math.Round(breite * aktuellerWert / 100,MidpointRounding.ToEven);
        }

        private void FortlaufendTick(object sender, EventArgs e)
        {
            // A tick queued before the switch to Prozent stops the timer without moving the fill.
            if (Stil == FortschrittStil.Prozent)
            {
                // den Timer kann man anhalten
                timer.Stop();
                return;
            }

            panelBlau.Left += 10;
            // Once the left edge passes the track's right edge, the block restarts just out of
            // view on the left.
            if (panelBlau.Left > panelWeis.Width)
                panelBlau.Left = -panelBlau.Width;
        }

        #endregion

        #region WindowsFormDesigner

        private void InitializeComponent()
        {
            panelWeis = new Panel();
            panelBlau = new Panel();
            panelRahmen = new Panel();
            panelGrau = new Panel();
            panelBlau.SuspendLayout();
            panelWeis.SuspendLayout();
            panelRahmen.SuspendLayout();
            panelGrau.SuspendLayout();
            SuspendLayout();
            // 
            // panelWeis
            // 
            panelWeis.BackColor = Color.FromArgb(255, 255, 255);
            panelWeis.Controls.Add(panelBlau);
            panelWeis.Dock = DockStyle.Fill;
            panelWeis.Location = new Point(5, 5);
            panelWeis.Margin = new Padding(1);
            panelWeis.Name = "panelWeis";
            panelWeis.Size = new Size(744, 74);
            panelWeis.TabIndex = 0;
            // 
            // panelBlau
            // 
            panelBlau.BackColor = Color.FromArgb(0, 159, 218);
            panelBlau.Location = new Point(0, 0);
            panelBlau.Margin = new Padding(0);
            panelBlau.Name = "panelBlau";
            panelBlau.Size = new Size(0, 76);
            panelBlau.TabIndex = 0;
            // 
            // panelRahmen
            // 
            panelRahmen.BackColor = Color.White;
            panelRahmen.Controls.Add(panelWeis);
            panelRahmen.Dock = DockStyle.Fill;
            panelRahmen.Location = new Point(1, 1);
            panelRahmen.Margin = new Padding(0);
            panelRahmen.Name = "panelRahmen";
            panelRahmen.Padding = new Padding(5);
            panelRahmen.Size = new Size(754, 84);
            panelRahmen.TabIndex = 1;
            // 
            // panelGrau
            // 
            panelGrau.Controls.Add(panelRahmen);
            panelGrau.BackColor = Color.FromArgb(170, 170, 170);
            panelGrau.Dock = DockStyle.Fill;
            panelGrau.Location = new Point(0, 0);
            panelGrau.Name = "panelGrau";
            panelGrau.Padding = new Padding(1);
            panelGrau.Size = new Size(756, 86);
            panelGrau.TabIndex = 2;
            // 
            // FortschrittsAnzeige
            // 
            Controls.Add(panelGrau);
            Margin = new Padding(0);
            Padding = new Padding(0);
            Name = "FortschrittsAnzeige";
            Size = new Size(756, 86);
            panelBlau.ResumeLayout(false);
            panelWeis.ResumeLayout(false);
            panelRahmen.ResumeLayout(false);
            panelGrau.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
