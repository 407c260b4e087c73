/*
 * Draws a vertical LED level meter from three stacked picture boxes: a 10-pixel clip light at the
 * top, a lit bar image below it, and an unlit image at the same spot over the bar. The unlit box
 * is added to Controls before the lit one, so it sits in front, and its Height decides how much of
 * the lit bar shows. A shorter mask shows a higher level. The constructor loads the three embedded
 * JPEGs, LevelChanged sets the mask height from a level, Clip swaps the clip light image, and the
 * Resize handler stretches bar and mask under the clip light.
 */
namespace KTMeter
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;
	using System.Reflection;
	using System.IO;

	/// <summary>
	/// Summary description for KTMeter.
	/// </summary>
	public class KTMeter : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Lit bar, behind PictureMask at the same location; it shows only below the mask's bottom
        /// edge.
        /// </summary>
        protected System.Windows.Forms.PictureBox Picture;
		/// <summary>
		/// Unlit image drawn over the bar; its Height is the level readout, and a taller mask hides
		/// more of the lit bar.
		/// </summary>
		protected System.Windows.Forms.PictureBox PictureMask;
        protected System.Windows.Forms.PictureBox ClipPicture;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public KTMeter()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Load the bitmaps from the assembly.
            string resourceName;

            resourceName = "KTMeter.LEDOn.jpg";
			// Each image is copied into a new Bitmap so the decoded image and the resource stream
			// can be released at once; GDI+ needs the stream behind an image made by FromStream to
			// stay open while that image is in use.
			Stream s1 = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
			Image img1 = System.Drawing.Image.FromStream(s1);
			Bitmap bmpForground = new Bitmap(img1);
			img1.Dispose();
			s1.Close();
			Picture.Image = bmpForground;

			resourceName = "KTMeter.LEDOff.jpg";
			Stream s3 = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
			Image img3 = System.Drawing.Image.FromStream(s3);
			Bitmap bmpMask = new Bitmap(img3);
			img3.Dispose();
			s3.Close();
			PictureMask.Image = bmpMask;
            
            resourceName = "KTMeter.LEDClipOff.jpg";
            Stream s4 = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            Image img4 = System.Drawing.Image.FromStream(s4);
            Bitmap bmpClip = new Bitmap(img4);
            img4.Dispose();
            s4.Close();
            ClipPicture.Image = bmpClip;
		}

		public Image ForgroundImage
		{
			get
			{
				return Picture.Image;
			}
			set
			{
				Picture.Image = value;
			}
		}

		public Image MaskImage
		{
			get
			{
				return PictureMask.Image;
			}
			set
			{
				PictureMask.Image = value;
			}
		}


		/// <summary>
		/// Sets the height of the mask for the given level
		/// </summary>
		/// <param name="Level">
		/// Level value; 254 and above shows the full meter, below 176 the lowest step
		/// </param>
        protected virtual void LevelChanged(int Level)
		{
			int top = 0;
            // Thresholds give mask heights in steps of about 11 or 12 pixels: Level 240 falls to
            // the 238 branch, so 36 pixels of unlit image cover the top of the bar, and Level 254
            // or more leaves the whole bar lit.
            if (Level >= 254)
            {
                top = 0;
            }
            else if (Level >= 250)
            {
                top = 12;
            }
            else if (Level >= 244)
            {
                top = 24;
            }
            else if (Level >= 238)
            {
                top = 36;
            }
            else if (Level >= 232)
            {
                top = 48;
            }
            else if (Level >= 226)
            {
                top = 59;
            }
            else if (Level >= 220)
            {
                top = 70;
            }
            else if (Level >= 214)
            {
                top = 81;
            }
            else if (Level >= 208)
            {
                top = 94;
            }
            else if (Level >= 176)
            {
                top = 105;
            }
            else
            {
                top = 116;
            }
            PictureMask.Height = top;
		}

        /// <summary>
        /// Loads a new bitmap from resources on every set, so setting it often means loading it
        /// often; the bitmap it replaces is disposed.
        /// </summary>
        public bool Clip
        {
            set
            {
                string resourceName;

                if (value == true)
                {
                    resourceName = "KTMeter.LEDClipOn.jpg";
                }
                else
                {
                    resourceName = "KTMeter.LEDClipOff.jpg";
                }
                Stream s3 = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                Image img = System.Drawing.Image.FromStream(s3);
                Bitmap bmpClip = new Bitmap(img);
                img.Dispose();
                s3.Close();
                // The old image is disposed only after the box holds the new one, so the box never
                // points at a disposed image.
                Image old = ClipPicture.Image;
                ClipPicture.Image = bmpClip;
                old.Dispose();
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private void KTMeter_Resize(object sender, System.EventArgs e)
        {
            // Bar and mask fill the height under the clip light: a 110-high control with the
            // 10-high clip box gives 100. This also sets the mask to full height, which hides the
            // lit bar until the level is set again.
            Picture.Height = this.Height - ClipPicture.Height;
            Picture.Width = this.Width;
            PictureMask.Height = this.Height - ClipPicture.Height;
            PictureMask.Width = this.Width;

        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            Picture = new System.Windows.Forms.PictureBox();
            PictureMask = new System.Windows.Forms.PictureBox();
            ClipPicture = new System.Windows.Forms.PictureBox();
            SuspendLayout();
            // 
            // Picture
            // 
            Picture.Location = new System.Drawing.Point(0, 10);
            Picture.Name = "Picture";
            Picture.Size = new System.Drawing.Size(16, 115);
            Picture.TabIndex = 0;
            Picture.TabStop = false;
            // 
            // PictureMask
            // 
            PictureMask.Location = new System.Drawing.Point(0, 10);
            PictureMask.Name = "PictureMask";
            PictureMask.Size = new System.Drawing.Size(16, 115);
            PictureMask.TabIndex = 0;
            PictureMask.TabStop = false;
            // 
            // ClipPicture
            // 
            ClipPicture.Name = "ClipPicture";
            ClipPicture.Location = new System.Drawing.Point(0, 0);
            ClipPicture.Size = new System.Drawing.Size(16, 10);
            ClipPicture.TabIndex = 0;
            ClipPicture.TabStop = false;
            // 
            // KTMeter
            // 
            Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                 this.ClipPicture,
                                                                 this.PictureMask,
                                                                 this.Picture});
            this.Name = "KTMeter";
            this.Size = new System.Drawing.Size(16, 110);
            this.Resize += new System.EventHandler(this.KTMeter_Resize);
            this.ResumeLayout(false);
		}
		#endregion
	}
}
