/*
 * WPF helpers that color a Border as a status LED: grey for default, pure green from RGB, and red.
 * A null border is ignored.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace digiMIX18
{
    public class XCover
    {

        public enum LED_Status
        {
            led_default,
            led_green,
            led_red
        };
        /// <summary>
        /// Alpha is fixed at 255, so the brush is always fully opaque.
        /// </summary>
        public static SolidColorBrush brushFromRGB(byte r, byte g, byte b)
        {
            Color color = Color.FromArgb(255, r, g, b);
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// Enum values not covered by the switch leave the background unchanged.
        /// </summary>
        public static void setLedStatus(LED_Status ledst, Border led)
        {
            if (led == null) return;
            switch (ledst)
            {
                case LED_Status.led_default:
                    led.Background = Brushes.Gray;
                    break;
                case LED_Status.led_green:
                    led.Background = brushFromRGB(0, 255, 0);
                    break;
                case LED_Status.led_red:
                    led.Background = Brushes.Red;
                    break;
            }
        }
    }

}
