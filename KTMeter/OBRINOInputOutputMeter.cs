/*
 * Extends the LED meter with a Level input that uses the same thresholds as the base class's
 * LevelChanged, split into ten steps plus an empty step. The inherited constructor loads the bar,
 * mask and clip images. Level picks a step, lets it fall one step per set, and sets the inherited
 * mask's height. TurnMeterOff covers the bar again and switches the clip light off.
 */
namespace KTMeter
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Resources;

    /// <summary>
    /// Summary description for OBRINOInputOutputMeter.
    /// </summary>
    public class OBRINOInputOutputMeter : KTMeter
    {
        /// <summary>
        /// Step shown by the last Level set, 0 to 10; the next set compares against it to fall one
        /// step at a time.
        /// </summary>
        private int m_PrevSegments;

        /// <summary>
        /// The base constructor has already built the boxes and loaded the three images.
        /// </summary>
        public OBRINOInputOutputMeter()
        {
        }

		public int Level
		{
			set
			{
                int segments = value;
                bool doLayout = true;

                // Zero input with nothing lit is skipped; any other value, negative ones included,
                // recomputes the mask.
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
                    // An input of 240 lands in the 238 branch, which is step 7.
                    if (segments >= 254)
                    {
                        HyperSegment = 10;
                    }
                    else if (segments >= 250)
                    {
                        HyperSegment = 9;
                    }
                    else if (segments >= 244)
                    {
                        HyperSegment = 8;
                    }
                    else if (segments >= 238)
                    {
                        HyperSegment = 7;
                    }
                    else if (segments >= 232)
                    {
                        HyperSegment = 6;
                    }
                    else if (segments >= 226)
                    {
                        HyperSegment = 5;
                    }
                    else if (segments >= 220)
                    {
                        HyperSegment = 4;
                    }
                    else if (segments >= 214)
                    {
                        HyperSegment = 3;
                    }
                    else if (segments >= 208)
                    {
                        HyperSegment = 2;
                    }
                    else if (segments >= 176)
                    {
                        HyperSegment = 1;
                    }
                    else
                    {
                        HyperSegment = 0;
                    }
                    // With step 10 shown and an input of 100, which is step 0, the stored step
                    // falls to 9 and step 9 is drawn, so the bar takes ten sets to empty.
                    if (HyperSegment < m_PrevSegments) 
                    {
                        HyperSegment = --m_PrevSegments;
                    } 
                    else
                        m_PrevSegments = HyperSegment;

                    short l;
                    // Steps 10 down to 1 give mask heights from 0 to 90 in steps of 10, and step 0
                    // gives 105; these differ from the heights LevelChanged uses for the same
                    // thresholds.
                    switch (HyperSegment)
                    {
                        case 10:
                            l = 0;
                            break;
                        case 9:
                            l = 10;
                            break;
                        case 8:
                            l = 20;
                            break;
                        case 7:
                            l = 30;
                            break;
                        case 6:
                            l = 40;
                            break;
                        case 5:
                            l = 50;
                            break;
                        case 4:
                            l = 60;
                            break;
                        case 3:
                            l = 70;
                            break;
                        case 2:
                            l = 80;
                            break;
                        case 1:
                            l = 90;
                            break;
                        default:
                            l = 105;
                            break;
                    }
                    PictureMask.Height = l;
                }
			}
		}

		/// <summary>
		/// Sets an 18 by 100 bar and mask in an 18 by 110 control, and adds
		/// OBRINOInputOutputMeter_Resize as a Resize handler beside the base class's handler.
		/// </summary>
		private void InitializeComponent() 
		{
            this.SuspendLayout();
            Picture.Size = new System.Drawing.Size(18, 100);
            PictureMask.Size = new System.Drawing.Size(18, 100);
            this.Resize += new System.EventHandler(this.OBRINOInputOutputMeter_Resize);

            Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                 this.ClipPicture,
                                                                 this.PictureMask,
                                                                 this.Picture});
            this.Name = "OBRINOInputOutputMeter";
            this.Size = new System.Drawing.Size(18, 110);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Hooked to the meter's Resize: the bar and mask fill the height left below the clip light.
        /// </summary>
        private void OBRINOInputOutputMeter_Resize(object sender, System.EventArgs e)
        {
            Picture.Height = this.Height - ClipPicture.Height;
            // Width is also reduced by the clip box width: in an 18-wide control with the 16-wide
            // clip box, bar and mask come out 2 pixels wide.
            Picture.Width = this.Width - ClipPicture.Width;
            PictureMask.Height = this.Height - ClipPicture.Height;
            PictureMask.Width = this.Width - ClipPicture.Width;
        }

        /// <summary>
        /// Grows the mask past the lit bar in steps of 10 until it reaches at least 120, then turns
        /// off the clip light. m_PrevSegments goes back to 0, so no fall-back starts from the old step.
        /// </summary>
        public void TurnMeterOff()
        {
            while (PictureMask.Height < 120)
            {
                PictureMask.Height = PictureMask.Height + 10;
            }
            m_PrevSegments = 0;
            // Setting Clip loads the clip-off image from resources and disposes the one shown
            // before.
            Clip = false;
            this.Invalidate();
        }
    }
}
