/*
 * Shows a borderless, always-on-top window that reports the progress of a copy deployment. A
 * caller creates the form and then calls the Set methods as each step completes. Each step's
 * picture box switches between two bitmaps, which are loaded by name from a resource set in this
 * assembly. Each setter then calls Update, so the change paints at once even while the calling
 * thread stays busy.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Phx.Components.Business
{
    public class CopyDeploymentForm : System.Windows.Forms.Form
    {
        readonly ResourceManager rm;

        public CopyDeploymentForm()
        {
            this.InitializeComponent();

            // GetObject fails only when a bitmap is first requested, not here, if this base name
            // matches no embedded resources.
            this.rm = new ResourceManager("Phx.Business.CopyDeployment.Implementation.Properties.Resources", typeof(CopyDeploymentForm).Assembly);

            //VorSeriePhx Style, Rounded Border
            this.FormBorderStyle = FormBorderStyle.None;
            // The region is cut from Width and Height as they stand now, so it must follow
            // InitializeComponent, which sets the 438 by 392 client size. The 20 by 20 ellipse
            // rounds each corner, and resizing later leaves the old shape.
            this.Region = Region.FromHrgn(CreateRoundRectRgn(0, 0, this.Width, this.Height, 20, 20));
        }

        /// <summary>
        /// Each read calls GetObject again and casts the result, which is null when no resource has
        /// that name.
        /// </summary>
        internal Bitmap noBitmap
        {
            get
            {
                return (Bitmap)rm.GetObject("noBitmap");
            }
        }

        internal Bitmap okBitmap
        {
            get
            {
                return (Bitmap)rm.GetObject("okBitmap");
            }
        }

        private IContainer components;
        private Label labelAdminRights;
        private Label labelForVersion;
        private Label labelMessage;
        private PictureBox imageHasAdminRights;
        private PictureBox imageInitDirectories;
        private Label labelInitDirectories;
        private Label labelImportRepositories;
        private PictureBox imageImportRepositories;
        private Label labelImportSettings;
        private PictureBox imageImportSettings;
        private Label labelInitReports;
        private PictureBox imageInitReports;
        private Label labelInstallModuleRepository;
        private PictureBox imageInstallModuleRepository;
        #region Public Members

        /// <summary>
        /// The returned region handle is passed straight to Region.FromHrgn in the constructor.
        /// </summary>
        [DllImport("Gdi32.dll")]
        private static extern IntPtr CreateRoundRectRgn(
            int nLeftRect,     // x-coordinate of upper-left corner
            int nTopRect,      // y-coordinate of upper-left corner
            int nRightRect,    // x-coordinate of lower-right corner
            int nBottomRect,   // y-coordinate of lower-right corner
            int nWidthEllipse, // width of ellipse
            int nHeightEllipse // height of ellipse
        );

        public void SetLabelForVersion(string text)
        {
            this.labelForVersion.Text = text;
            this.Update();
        }

        /// <summary>
        /// true shows okBitmap and false shows noBitmap, the same mapping every SetCheckBox method
        /// uses.
        /// </summary>
        public void SetCheckBoxAdminRights(bool isChecked)
        {
            this.imageHasAdminRights.Image = isChecked ? this.okBitmap : this.noBitmap;
            this.Update();
        }

        public void SetCheckBoxInitDirectories(bool isChecked)
        {
            this.imageInitDirectories.Image = isChecked ? this.okBitmap : this.noBitmap;
            this.Update();
        }

        public void SetMessage(string message)
        {
            this.labelMessage.Text = message;
            this.Update();
        }

        public void SetCheckBoxImportRepositories(bool isChecked)
        {
            this.imageImportRepositories.Image = isChecked ? this.okBitmap : this.noBitmap;
            this.Update();
        }

        public void SetCheckBoxImportSettings(bool isChecked)
        {
            this.imageImportSettings.Image = isChecked ? this.okBitmap : this.noBitmap;
            this.Update();
        }

        public void SetCheckBoxInitReports(bool isChecked)
        {
            this.imageInitReports.Image = isChecked ? this.okBitmap : this.noBitmap;
            this.Update();
        }

        public void SetCheckBoxInstallModuleRepository(bool isChecked)
        {
            this.imageInstallModuleRepository.Image = isChecked ? this.okBitmap : this.noBitmap;
            this.Update();
        }
        #endregion Public Members

        #region Windows Generated Code

        /// <summary>
        /// Releases the designer container, if one exists, before the base form releases its own
        /// resources.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The picture boxes get no image here, so each step shows blank until its SetCheckBox
        /// method is first called.
        /// </summary>
        private void InitializeComponent()
        {
            labelAdminRights = new Label();
            labelForVersion = new Label();
            labelMessage = new Label();
            imageHasAdminRights = new PictureBox();
            imageInitDirectories = new PictureBox();
            labelInitDirectories = new Label();
            labelImportRepositories = new Label();
            imageImportRepositories = new PictureBox();
            labelImportSettings = new Label();
            imageImportSettings = new PictureBox();
            labelInitReports = new Label();
            imageInitReports = new PictureBox();
            labelInstallModuleRepository = new Label();
            imageInstallModuleRepository = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)imageHasAdminRights).BeginInit();
            ((System.ComponentModel.ISupportInitialize)imageInitDirectories).BeginInit();
            ((System.ComponentModel.ISupportInitialize)imageImportRepositories).BeginInit();
            ((System.ComponentModel.ISupportInitialize)imageImportSettings).BeginInit();
            ((System.ComponentModel.ISupportInitialize)imageInitReports).BeginInit();
            ((System.ComponentModel.ISupportInitialize)imageInstallModuleRepository).BeginInit();
            SuspendLayout();
            // 
            // labelAdminRights
            // 
            labelAdminRights.AutoSize = true;
            labelAdminRights.Location = new Point(86, 81);
            labelAdminRights.Name = "labelAdminRights";
            labelAdminRights.Size = new Size(173, 16);
            labelAdminRights.TabIndex = 13;
            labelAdminRights.Text = "Have administrator rights";
            // 
            // labelForVersion
            // 
            labelForVersion.AutoSize = true;
            labelForVersion.Font = new Font("Verdana", 12F, FontStyle.Bold, GraphicsUnit.Point);
            labelForVersion.Location = new Point(50, 31);
            labelForVersion.Name = "labelForVersion";
            labelForVersion.Size = new Size(207, 18);
            labelForVersion.TabIndex = 14;
            labelForVersion.Text = "CopyDeployForVersion";
            // 
            // labelMessage
            // 
            labelMessage.Location = new Point(24, 337);
            labelMessage.Name = "labelMessage";
            labelMessage.Size = new Size(390, 46);
            labelMessage.TabIndex = 16;
            labelMessage.Text = "Text";
            labelMessage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // imageHasAdminRights
            // 
            imageHasAdminRights.Location = new Point(54, 75);
            imageHasAdminRights.Name = "imageHasAdminRights";
            imageHasAdminRights.Size = new Size(31, 35);
            imageHasAdminRights.SizeMode = PictureBoxSizeMode.StretchImage;
            imageHasAdminRights.TabIndex = 17;
            imageHasAdminRights.TabStop = false;
            // 
            // imageInitDirectories
            // 
            imageInitDirectories.Location = new Point(86, 123);
            imageInitDirectories.Name = "imageInitDirectories";
            imageInitDirectories.Size = new Size(31, 35);
            imageInitDirectories.SizeMode = PictureBoxSizeMode.StretchImage;
            imageInitDirectories.TabIndex = 18;
            imageInitDirectories.TabStop = false;
            // 
            // labelInitDirectories
            // 
            labelInitDirectories.AutoSize = true;
            labelInitDirectories.Location = new Point(123, 130);
            labelInitDirectories.Name = "labelInitDirectories";
            labelInitDirectories.Size = new Size(161, 16);
            labelInitDirectories.TabIndex = 19;
            labelInitDirectories.Text = "Init required directories";
            // 
            // labelImportRepositories
            // 
            labelImportRepositories.AutoSize = true;
            labelImportRepositories.Location = new Point(123, 169);
            labelImportRepositories.Name = "labelImportRepositories";
            labelImportRepositories.Size = new Size(131, 16);
            labelImportRepositories.TabIndex = 21;
            labelImportRepositories.Text = "Import repositories";
            // 
            // imageImportRepositories
            // 
            imageImportRepositories.Location = new Point(86, 162);
            imageImportRepositories.Name = "imageImportRepositories";
            imageImportRepositories.Size = new Size(31, 35);
            imageImportRepositories.SizeMode = PictureBoxSizeMode.StretchImage;
            imageImportRepositories.TabIndex = 20;
            imageImportRepositories.TabStop = false;
            // 
            // labelImportSettings
            // 
            labelImportSettings.AutoSize = true;
            labelImportSettings.Location = new Point(123, 210);
            labelImportSettings.Name = "labelImportSettings";
            labelImportSettings.Size = new Size(254, 16);
            labelImportSettings.TabIndex = 23;
            labelImportSettings.Text = "Import settings from previous version";
            // 
            // imageImportSettings
            // 
            imageImportSettings.Location = new Point(86, 203);
            imageImportSettings.Name = "imageImportSettings";
            imageImportSettings.Size = new Size(31, 35);
            imageImportSettings.SizeMode = PictureBoxSizeMode.StretchImage;
            imageImportSettings.TabIndex = 22;
            imageImportSettings.TabStop = false;
            // 
            // labelInitReports
            // 
            labelInitReports.AutoSize = true;
            labelInitReports.Location = new Point(123, 251);
            labelInitReports.Name = "labelInitReports";
            labelInitReports.Size = new Size(81, 16);
            labelInitReports.TabIndex = 25;
            labelInitReports.Text = "Init reports";
            // 
            // imageInitReports
            // 
            imageInitReports.Location = new Point(86, 244);
            imageInitReports.Name = "imageInitReports";
            imageInitReports.Size = new Size(31, 35);
            imageInitReports.SizeMode = PictureBoxSizeMode.StretchImage;
            imageInitReports.TabIndex = 24;
            imageInitReports.TabStop = false;
            // 
            // labelInstallModuleRepository
            // 
            labelInstallModuleRepository.AutoSize = true;
            labelInstallModuleRepository.Location = new Point(123, 293);
            labelInstallModuleRepository.Name = "labelInstallModuleRepository";
            labelInstallModuleRepository.Size = new Size(169, 16);
            labelInstallModuleRepository.TabIndex = 27;
            labelInstallModuleRepository.Text = "Install module repository";
            // 
            // imageInstallModuleRepository
            // 
            imageInstallModuleRepository.Location = new Point(86, 286);
            imageInstallModuleRepository.Name = "imageInstallModuleRepository";
            imageInstallModuleRepository.Size = new Size(31, 35);
            imageInstallModuleRepository.SizeMode = PictureBoxSizeMode.StretchImage;
            imageInstallModuleRepository.TabIndex = 26;
            imageInstallModuleRepository.TabStop = false;
            // 
            // CopyDeploymentForm
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLight;
            ClientSize = new Size(438, 392);
            Controls.Add(labelInstallModuleRepository);
            Controls.Add(imageInstallModuleRepository);
            Controls.Add(labelInitReports);
            Controls.Add(imageInitReports);
            Controls.Add(labelImportSettings);
            Controls.Add(imageImportSettings);
            Controls.Add(labelImportRepositories);
            Controls.Add(imageImportRepositories);
            Controls.Add(labelInitDirectories);
            Controls.Add(imageInitDirectories);
            Controls.Add(imageHasAdminRights);
            Controls.Add(labelMessage);
            Controls.Add(labelForVersion);
            Controls.Add(labelAdminRights);
            this.Font = new Font("Verdana",9.75f);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(4);
            Name = "CopyDeploymentForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            this.Text = "DALRANIX-CREATE - Copy Deployment";
            TopMost = true;
            ((System.ComponentModel.ISupportInitialize)imageHasAdminRights).EndInit();
            ((System.ComponentModel.ISupportInitialize)imageInitDirectories).EndInit();
            ((System.ComponentModel.ISupportInitialize)imageImportRepositories).EndInit();
            ((System.ComponentModel.ISupportInitialize)imageImportSettings).EndInit();
            ((System.ComponentModel.ISupportInitialize)imageInitReports).EndInit();
            ((System.ComponentModel.ISupportInitialize)imageInstallModuleRepository).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }



        #endregion
    }
}
