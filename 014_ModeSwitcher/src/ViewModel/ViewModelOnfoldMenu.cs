/*
 * Backs the fold menu: each command forwards to a ModelOnfoldMenu method, and the constructor
 * reads the three button icon URIs and the currently selected view mode from the same model once.
 * The icon properties raise PropertyChanged when set, so the view can pick up new images if they
 * are assigned later. The model instance is created here and owned by this view model.
 */
using ModeSwitcher.Commands;
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ModeSwitcher.ViewModel
{
    internal class ViewModelOnfoldMenu : INotifyPropertyChanged
    {
        private Uri _splitButtonUri;
        private Uri _flippedSplitButtonUri;
        private Uri _singleButtonUri;
        /// <summary>
        /// A public field set once in the constructor; being a field, assigning it raises no
        /// PropertyChanged.
        /// </summary>
        public ViewModes _viewMode;

        private ModelOnfoldMenu _modelOnfoldMenu = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public UIICommand _singleScreenOptionClicked
        {
            get;
            private set;
        }

        public UIICommand _splitScreenOptionClicked
        {
            get;
            private set;
        }

        public UIICommand _flippedSplitScreenOptionClicked
        {
            get;
            private set;
        }

        public UIICommand _OnClose
        {
            get;
            private set;
        }

        public UIICommand _onLoad
        {
            get;
            private set;
        }

        public UIICommand _stopTimer
        {
            get;
            private set;
        }

        /// <summary>
        /// Each icon property raises PropertyChanged on assignment, including the first assignment
        /// made in the constructor.
        /// </summary>
        public Uri SplitButtonUri
        {
            get
            {
                return _splitButtonUri;
            }
            set
            {
                _splitButtonUri = value;
                RaisePropertyChanged("SplitButtonUri");
            }
        }

        public Uri FlippedSplitButtonUri
        {
            get
            {
                return _flippedSplitButtonUri;
            }
            set
            {
                _flippedSplitButtonUri = value;
                RaisePropertyChanged("FlippedSplitButtonUri");
            }
        }

        public Uri SingleButtonUri
        {
            get
            {
                return _singleButtonUri;
            }
            set
            {
                _singleButtonUri = value;
                RaisePropertyChanged("SingleButtonUri");
            }
        }

        /// <summary>
        /// Commands are created before the icon properties are set, so bindings that fire during
        /// construction find them in place.
        /// </summary>
        public ViewModelOnfoldMenu()
        {
            _modelOnfoldMenu = new ModelOnfoldMenu();
            _singleScreenOptionClicked = new UIICommand(_modelOnfoldMenu.ProcessSingleScreenOptionClicked);
            _splitScreenOptionClicked = new UIICommand(_modelOnfoldMenu.ProcessSplitScreenOptionClicked);
            _flippedSplitScreenOptionClicked = new UIICommand(_modelOnfoldMenu.ProcessFlippledScreenOptionClicked);
            _OnClose = new UIICommand(_modelOnfoldMenu.ProcessOnClose);
            _onLoad = new UIICommand(_modelOnfoldMenu.ProcessOnLoad);
            _stopTimer = new UIICommand(_modelOnfoldMenu.StopCurrentTimerTick);
            SplitButtonUri = _modelOnfoldMenu.GetSplitButtonIcon();
            FlippedSplitButtonUri = _modelOnfoldMenu.GetFlippedSplitButtonIcon();
            SingleButtonUri = _modelOnfoldMenu.GetSingletButtonIcon();
            // The selected mode is a snapshot taken at construction and is not refreshed when the
            // options are clicked.
            _viewMode = _modelOnfoldMenu.GetCurrentSelectedButton();
        }

        /// <summary>
        /// Setters pass their names explicitly; the CallerMemberName default applies only to calls
        /// made without an argument.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
