using System.Media;
using System.Windows.Controls;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The content of the reminders dialog; it sounds when a reminder comes due.
    /// </summary>
    public class ShowRemindersControl : ContentControl
    {
        /// <summary>
        /// Plays the reminder sound.
        /// </summary>
        public void PlaySound()
        {
            SystemSounds.Asterisk.Play();
        }
    }
}
