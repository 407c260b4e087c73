/*
 * Shows a small five-step meter as a lit image with an unlit image in front of it, both at the
 * top-left corner, and uses the unlit box's height to reveal the lit part. The constructor loads
 * the two embedded JPEGs. Level turns an input count into a step and a mask height, and
 * TurnMeterOff raises the mask back to its empty height. m_PrevSegments carries the shown step
 * from one Level set to the next, so a falling input drops the meter one step per set. The Resize
 * handler stretches both boxes to fill the control.
 */
namespace KTMeter
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.IO;
    using System.Resources;
    using System.Reflection;

    /// <summary>
    /// Summary description for OBRINODynamicMeter.
    /// </summary>
    public class OBRINODynamicMeter : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.PictureBox Picture;
        private System.Windows.Forms.PictureBox PictureMask;
        /// <summary>
        /// Step shown by the last Level set, 0 to 5; the next set compares against it to fall one
        /// step at a time.
        /// </summary>
        private int m_PrevSegments;

        // Required designer variable.
        private System.ComponentModel.Container components = null;

        public OBRINODynamicMeter()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Load the bitmaps from the assembly.
            string resourceName;

            resourceName = "KTMeter.GRMeterOn.jpg";
            Stream s1 = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            Image img1 = System.Drawing.Image.FromStream(s1);
            Bitmap bmpForground = new Bitmap(img1);
            img1.Dispose();
            s1.Close();
            Picture.Image = bmpForground;

            resourceName = "KTMeter.GRMeterOff.jpg";
            Stream s3 = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            Image img3 = System.Drawing.Image.FromStream(s3);
            Bitmap bmpMask = new Bitmap(img3);
            img3.Dispose();
            s3.Close();
            PictureMask.Image = bmpMask;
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

        private void OBRINODynamicMeter_Resize(object sender, System.EventArgs e)
        {
            // Setting the mask to full height hides the whole lit bar until the next Level set.
            Picture.Height = this.Height;
            Picture.Width = this.Width;
            PictureMask.Height = this.Height;
            PictureMask.Width = this.Width;
        }

        public int Level
        {
            set
            {
                int segments = value;
                bool doLayout = true;

                // A zero input with nothing lit changes nothing, so the layout is skipped; a
                // negative input still goes through and maps to step 0.
                if (segments == 0 && m_PrevSegments <= 0)
                {
                    doLayout = false;
                }

                //
                // Paint the PictureMask, in order to show enough segments
                //
                if (doLayout)
                {
                    int HyperSegment;
                    // Inputs map to steps: 11 or more is 5, 8 to 10 is 4, 5 to 7 is 3, 3 or 4 is
                    // 2, 1 or 2 is 1, anything lower is 0.
                    if (segments >= 11)
                    {
                        HyperSegment = 5;
                    }
                    else if (segments > 7)
                    {
                        HyperSegment = 4;
                    }
                    else if (segments > 4)
                    {
                        HyperSegment = 3;
                    }
                    else if (segments > 2)
                    {
                        HyperSegment = 2;
                    }
                    else if (segments >= 1)
                    {
                        HyperSegment = 1;
                    }
                    else
                    {
                        HyperSegment = 0;
                    }
                    // Falling inputs drop one step per set. With step 4 shown and an input of 0,
                    // the stored step becomes 3 and step 3 is drawn; repeated zeros then go 2, 1,
                    // 0, and after that the skip above applies.
                    if (HyperSegment < m_PrevSegments)
                    {
                        HyperSegment = --m_PrevSegments;
                    }
                    else
                        m_PrevSegments = HyperSegment;

                    short l;
                    // Each step below 5 adds 10 pixels of mask: step 5 gives 0, which is fully
                    // lit, and step 0 gives 50, taller than the 40-pixel design height.
                    switch (HyperSegment)
                    {
                        case 5:
                            l = 0;
                            break;
                        case 4:
                            l = 10;
                            break;
                        case 3:
                            l = 20;
                            break;
                        case 2:
                            l = 30;
                            break;
                        case 1:
                            l = 40;
                            break;
                        default:
                            l = 50;
                            break;
                    }
                    PictureMask.Height = l;
                }
            }
        }

        /// <summary>
        /// Grows the mask in steps of 10 until it reaches 50, the height shown for step 0.
        /// m_PrevSegments goes back to 0, so no fall-back starts from the old step.
        /// </summary>
        public void TurnMeterOff()
        {
            // A mask at 20 grows to 30, 40, then 50 and stops; one at 45 ends at 55, and one at 50
            // or more is left as is.
            while (PictureMask.Height < 50)
            {
                PictureMask.Height = PictureMask.Height + 10;
            }
            m_PrevSegments = 0;
        }
		private void InitializeComponent() 
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OBRINODynamicMeter));
            Picture = new System.Windows.Forms.PictureBox();
            PictureMask = new System.Windows.Forms.PictureBox();
            SuspendLayout();
            // 
            // Picture
            // 
            Picture.Name = "Picture";
            Picture.Size = new System.Drawing.Size(16, 40);
            Picture.TabIndex = 0;
            Picture.TabStop = false;
            // 
            // PictureMask
            // 
            PictureMask.Name = "PictureMask";
            PictureMask.Size = new System.Drawing.Size(16, 40);
            PictureMask.TabIndex = 1;
            PictureMask.TabStop = false;
            // 
            // OBRINODynamicMeter
            // 
            Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                 this.PictureMask,
                                                                 this.Picture});
            this.Name = "OBRINODynamicMeter";
            this.Size = new System.Drawing.Size(16, 40);
            this.Resize += new System.EventHandler(this.OBRINODynamicMeter_Resize);
            this.ResumeLayout(false);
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
    }
}
