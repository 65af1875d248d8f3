using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    public partial class C1ProgressBar
    {
        private C1ProgressBarTemplateSettings _templateSettings;

        internal bool _isLoaded = false;

        /// <summary>
        /// Called from the constructor, so TemplateSettings is never null once built.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            this._templateSettings = new C1ProgressBarTemplateSettings(this);
        }

        /// <summary>
        /// Gets a reference to the template settings.
        /// </summary>
        public C1ProgressBarTemplateSettings TemplateSettings
        {
            get { return this._templateSettings; }
        }

        /// <summary>
        /// Changes VSM state.
        /// </summary>
        /// <param name="useTransitions">Use a transitions.</param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // Each call enters exactly one of the two states.
            if (!this.IsIndeterminate)
            {
                VisualStateHelper.GoToState(this, "Determinate", useTransitions);
            }
            if (this.IsIndeterminate)
            {
                VisualStateHelper.GoToState(this, "Indeterminate", useTransitions);
            }
        }
    }
}
