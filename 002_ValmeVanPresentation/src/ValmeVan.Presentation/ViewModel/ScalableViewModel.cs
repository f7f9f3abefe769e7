/*
 * Base class for the dialog view models; it exposes ScaleFactor for layout scaling, taken from the
 * zoom percentage stored in configuration. Subclasses call RefreshScaleFactor when a dialog is
 * filled, so the current setting is read each time a dialog is opened.
 */
namespace ValmeVan.Presentation.ViewModel
{
    using System;
    using System.Diagnostics;
    using GalaSoft.MvvmLight;
    using ValmeVan.Domain.Helpers;

    public class ScalableViewModel : ViewModelBase
    {
        #region Data

        #endregion

        #region Bindings
        public const string ScaleFactorPropertyName = "ScaleFactor";

        private double _scaleFactor = 1.0;

        public double ScaleFactor
        {
            get
            {
                return _scaleFactor;
            }

            set
            {

                if (_scaleFactor == value)
                {
                    return;
                }

                var oldValue = _scaleFactor;
                _scaleFactor = value;
                RaisePropertyChanged(ScaleFactorPropertyName);
            }

        }
        #endregion

        #region Methods

        public void RefreshScaleFactor()
        {
            bool replaceRequired = false;

            try
            {
                double zoom = ConfigHelper.GetZoom();

                // A zoom of 0, NaN or either infinity is replaced by 100 and written back, so the
                // next read finds a usable value.
                if (zoom == 0.0 || double.IsNaN(zoom) || double.IsInfinity(zoom) || double.IsNegativeInfinity(zoom) || double.IsPositiveInfinity(zoom))
                {
                    zoom = 100;
                    replaceRequired = true;
                }

                // Converts the percentage to a factor: a zoom of 125 gives 1.25.
                ScaleFactor = zoom / 100;

                if (replaceRequired)
                {
                    ConfigHelper.SaveZoom(zoom);
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced. If reading the zoom fails, ScaleFactor keeps its
                // previous value.
                Trace.WriteLine(ex);
            }
        }

        #endregion
    }
}
