/*
 * Checks how the meter controls turn a level into the height of a mask over the bar, and how the
 * clip light changes its image. A derived class exposes the base meter's protected LevelChanged,
 * its mask box and its clip picture, so the tests can read heights and pixels directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using KTMeter;
using Xunit;

namespace DN9340.Tests
{
    public class MeterTests
    {
        // Reaches the meter's protected level mapping and its picture boxes.
        private class Meter : KTMeter.KTMeter
        {
            /// <summary>
            /// Returns the mask height after the level is applied; this is the value the theory
            /// compares.
            /// </summary>
            public int SetLevel(int level) { LevelChanged(level); return PictureMask.Height; }
            /// <summary>
            /// Samples one pixel at (8, 5) of the clip image, a point that differs between on and
            /// off.
            /// </summary>
            public Color ClipColour { get { return ((Bitmap) ClipPicture.Image).GetPixel(8, 5); } }
            public Image ClipImage { get { return ClipPicture.Image; } }
        }

        [Fact]
        public void IOMeter_LevelUncoversStepsAndFallsBackOneStepPerLevel()
        {
            OBRINOInputOutputMeter meter = new OBRINOInputOutputMeter();
            // The second child control is taken as the mask.
            Control mask = meter.Controls[1];
            meter.Level = 254;
            Assert.Equal(0, mask.Height);
            // Level 254 uncovers the whole bar. Each further 0 adds one 10-pixel step back, and
            // 250 then takes one step off, going from 20 to 10 rather than jumping.
            meter.Level = 0;
            Assert.Equal(10, mask.Height);
            meter.Level = 0;
            Assert.Equal(20, mask.Height);
            meter.Level = 250;
            Assert.Equal(10, mask.Height);
        }

        // Level to mask height: a higher level leaves a shorter mask, so more of the bar is lit.
        [Theory]
        [InlineData(255, 0)]
        [InlineData(250, 12)]
        [InlineData(240, 36)]
        [InlineData(208, 94)]
        [InlineData(176, 105)]
        [InlineData(175, 116)]
        public void Meter_LevelToStep(int level, int maskHeight)
        {
            // Higher levels give shorter masks; 176 and 175 differ by one level but by 11 pixels,
            // so a step edge lies between them.
            Assert.Equal(maskHeight, new Meter().SetLevel(level));
        }

        [Fact]
        public void Meter_ClipLightsAndClears()
        {
            Meter meter = new Meter();
            Color off = meter.ClipColour;
            Image replaced = meter.ClipImage;
            meter.Clip = true;
            Color on = meter.ClipColour;
            meter.Clip = false;
            Assert.NotEqual(off, on);
            Assert.Equal(off, meter.ClipColour);
            // Width on a disposed Image throws ArgumentException, which shows the old clip bitmap
            // was disposed when it was replaced.
            Assert.Throws<ArgumentException>(() => replaced.Width);   // the replaced bitmap is disposed
        }

        [Theory]
        [InlineData(11, 0)]
        [InlineData(8, 10)]
        [InlineData(3, 30)]
        [InlineData(1, 40)]
        public void DynamicMeter_LevelToStep(int level, int maskHeight)
        {
            OBRINODynamicMeter meter = new OBRINODynamicMeter();
            meter.Level = level;
            // Here the mask is the first child: 11 uncovers the whole bar, 8 gives 10, 3 gives 30
            // and 1 gives 40 pixels.
            Assert.Equal(maskHeight, meter.Controls[0].Height);
        }
    }
}
