/*
 * A progress window driven by a long-running loop on the UI thread. The loop constructs it with a
 * caption and a maximum, calls SetValue as work advances and polls BreakPressed to stop early.
 * SetValue pumps pending window messages, so the form repaints and the cancel button's click can
 * set the break flag between steps.
 */
using System.Windows.Forms;

namespace ObnoRio
{
    class ProgressDialog : Form
    {
        private Label m_Text;
        private ProgressBar m_Progressbar;
        private Button m_BreakBtn;
        private bool m_BreakPressed;

       
        /// <summary> 
        /// Die verwendeten Ressourcen bereinigen. 
        /// </summary> 
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param> 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary> 
        private void InitializeComponent()
        {
            m_Text = new Label();
            m_Progressbar = new ProgressBar();
            m_BreakBtn = new Button();
            SuspendLayout();
            // 
            // m_Text
            // 
            m_Text.Location = new System.Drawing.Point(28, 23);
            m_Text.Name = "m_Text";
            m_Text.Size = new System.Drawing.Size(452, 18);
            m_Text.TabIndex = 0;
            m_Text.Text = "label1";
            // 
            // m_Progressbar
            // 
            m_Progressbar.Location = new System.Drawing.Point(31, 53);
            m_Progressbar.Name = "m_Progressbar";
            m_Progressbar.Size = new System.Drawing.Size(449, 23);
            m_Progressbar.TabIndex = 1;
            // 
            // m_BreakBtn
            // 
            m_BreakBtn.Location = new System.Drawing.Point(137, 110);
            m_BreakBtn.Name = "m_BreakBtn";
            m_BreakBtn.Size = new System.Drawing.Size(229, 23);
            m_BreakBtn.TabIndex = 2;
            m_BreakBtn.Text = "Abbrechen";
            m_BreakBtn.UseVisualStyleBackColor = true;
            m_BreakBtn.Click += m_BreakBtn_Click;
            // 
            // ProgressDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(507, 170);
            Controls.Add(m_BreakBtn);
            Controls.Add(m_Progressbar);
            Controls.Add(m_Text);
            Name = "ProgressDialog";
            Text = "ProgressDialog";
            ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        public ProgressDialog(string caption, int maxval)
        {
            m_BreakPressed = false;
            InitializeComponent();
            this.Text = caption;
            m_Progressbar.Minimum = 0;
            m_Progressbar.Maximum = maxval;
            m_Progressbar.Value = 0;
        }

        private void m_BreakBtn_Click(object sender, System.EventArgs e)
        {
            m_BreakPressed = true;
        }

        public bool BreakPressed
        {
            get { return m_BreakPressed; }
        }

        public void SetValue(int val, string text)
        {
            // val must lie between 0 and the maxval passed to the constructor, otherwise
            // ProgressBar rejects it with an exception.
            m_Progressbar.Value = val;
            m_Text.Text = text;
            Application.DoEvents();
        }
        public void SetValue(int val)
        {
            // The single-argument overload also clears the text line.
            SetValue(val, "");
        }
    }
}
