/*
 * Backs the settings menu by wiring each command to a method of a ModelSettingsMenu that this
 * class creates and owns, covering the three ask options, the EULA and feedback actions, and load
 * and close. The current setting is read once from the model at construction.
 */
using ModeSwitcher.Commands;
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ModeSwitcher.ViewModel
{
    internal class ViewModelSettingsMenu : INotifyPropertyChanged
    {
        /// <summary>
        /// Public field holding the setting read at construction; it is not updated when the option
        /// commands run.
        /// </summary>
        public MenuSettings _menuSetting;
        private ModelSettingsMenu _menuSettingModel = null;

        /// <summary>
        /// Declared for the interface, but nothing in this class raises it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public UIICommand _alwaysAskOptionClicked
        {
            get;
            private set;
        }

        public UIICommand _alwaysChangeOptionClicked
        {
            get;
            private set;
        }

        public UIICommand _neverAskOptionClicked
        {
            get;
            private set;
        }

        public UIICommand _openEULAClicked
        {
            get;
            private set;
        }

        public UIICommand _feedbackClicked
        {
            get;
            private set;
        }

        public UIICommand _onLoad
        {
            get;
            private set;
        }

        public UIICommand _onClose
        {
            get;
            private set;
        }

        /// <summary>
        /// All commands share the single model instance created here, so its state is common to
        /// every option.
        /// </summary>
        public ViewModelSettingsMenu()
        {
            _menuSettingModel = new ModelSettingsMenu();
            _alwaysAskOptionClicked = new UIICommand(_menuSettingModel.ProcessAlwaysAskOptionClicked);
            _alwaysChangeOptionClicked = new UIICommand(_menuSettingModel.ProcessAlwaysChangeOptionClicked);
            _neverAskOptionClicked = new UIICommand(_menuSettingModel.ProcesNeverAskOptionClicked);
            _openEULAClicked = new UIICommand(_menuSettingModel.ProcessOpenEULAClicked);
            _feedbackClicked = new UIICommand(_menuSettingModel.ProcessFeedbackClicked);
            _onLoad = new UIICommand(_menuSettingModel.ProcessOnLoad);
            _onClose = new UIICommand(_menuSettingModel.ProcessOnClose);
            _menuSetting = _menuSettingModel.GetCurrentSelectedButton();
        }
    }
}
