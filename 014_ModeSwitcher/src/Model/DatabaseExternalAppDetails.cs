namespace ModeSwitcher.Model
{
    using ModeSwitcher.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using static ModeSwitcher.Utilities.Win32;

    /// <summary>
    /// DatabaseExternalAppDetails will return External Application Details from database
    /// </summary>
    public class DatabaseExternalAppDetails
    {
        /// <summary>
        /// this variable will avoid further double checking
        /// </summary>
        private static DatabaseExternalAppDetails _instance = new DatabaseExternalAppDetails();

        /// <summary>
        /// this variable will store all the external applications
        /// </summary>
        private List<ExternalApplication> _allExtAppList;

        /// <summary>
        /// this variable will store all single screen applications
        /// </summary>
        private List<ExternalApplication> _singleScreenAppList;

        /// <summary>
        /// this variable is responsible to store active external application
        /// </summary>
        private ExternalApplication _activeExternalApp;

        /// <summary>
        /// this variable is responsible for hold handler of the selected thumbnail application
        /// </summary>
        private ExternalApplication _selectedThumbnailApp;

        /// <summary>
        /// this variable will contain external application window which is open and not exist in the system.
        /// </summary>
        private ExternalApplication _newlyOpenApp;

        /// <summary>
        /// this method variable contains single external application app count
        /// </summary>
        private static int _extAppCount;

        /// <summary>
        /// this variable contains window handler of active app
        /// </summary>
        private static IntPtr _activeApp;

        /// <summary>
        /// this variable is used to set same app
        /// </summary>
        private ExternalApplication _existingSameApp;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseExternalAppDetails"/> class.
        /// </summary>
        private DatabaseExternalAppDetails()
        {
            _selectedThumbnailApp = null;
            _newlyOpenApp = null;
            ExistingSameAppArea = new Rectangle();
            ThumbnailAppWindowInfoList = new List<APPWINDOWINFO>();
            _allExtAppList = new List<ExternalApplication>();
            _singleScreenAppList = new List<ExternalApplication>();
            _activeExternalApp = null;
        }

        /// <summary>
        /// Gets the instance
        /// </summary>
        public static DatabaseExternalAppDetails Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// This method will save active application
        /// </summary>
        public void SaveActiveExtApp()
        {
            _activeExternalApp = FindExtActiveApp();
        }

        /// <summary>
        /// This method will get active application
        /// </summary>
        /// <returns>Returns active external application</returns>
        public ExternalApplication GetActiveExtApp()
        {
            return _activeExternalApp;
        }

        /// <summary>
        /// This method will Gets or sets ExistingSameAppArea
        /// </summary>
        public Rectangle ExistingSameAppArea
        {
            get;
            set;
        }

        /// <summary>
        /// This method will Gets or sets ThumbnailAppWindowInfoList
        /// </summary>
        public List<APPWINDOWINFO> ThumbnailAppWindowInfoList
        {
            get;
            set;
        }

        /// <summary>
        /// This method will clear all stored application data
        /// </summary>
        public void ClearStoredApplicationData()
        {
            _singleScreenAppList.Clear();

            // get list of app which is preparing to load
            List<ExternalApplication> tempList = _allExtAppList.Where(val => val.IsLaunchedNeverFocusedYet).ToList();

            _allExtAppList.Clear();
            _allExtAppList = tempList.ToList();
        }

        /// <summary>
        /// This method will TrySet SelectedThumnailHandle
        /// </summary>
        /// <param name="value">This param contains new value</param>
        public void SetSelectedThumnailApp(IntPtr value)
        {
            _selectedThumbnailApp = new ExternalApplication(value);
        }

        /// <summary>
        /// This method will Get SelectedThumnailHandle
        /// </summary>
        /// <returns>returns selected external application</returns>
        public ExternalApplication GetSelectedThumnailApp()
        {
            return _selectedThumbnailApp;
        }

        /// <summary>
        /// This method will clear selected app
        /// </summary>
        public void ClearSelectedThumbnailHandle()
        {
            _selectedThumbnailApp = null;
        }

        /// <summary>
        /// This method will Set Newly Open App
        /// </summary>
        /// <param name="extapp">This param contains external application</param>
        public void SetNewlyOpenApp(ExternalApplication extapp)
        {
            _newlyOpenApp = extapp;
        }

        /// <summary>
        /// This method will Get Newly Open App
        /// </summary>
        /// <returns>returns newly open app</returns>
        public ExternalApplication GetNewlyOpenApp()
        {
            return _newlyOpenApp;
        }

        /// <summary>
        /// This method will clear Newly Open App
        /// </summary>
        public void ClearNewlyOpenApp()
        {
            _newlyOpenApp = null;
        }

        /// <summary>
        /// This method will Gets apps count
        /// </summary>
        public int ExtAppCount
        {
            get
            {
                _extAppCount = 0;
                NativeMethods.EnumWindows(new EnumWindowsDelegate(EWCallbackExternalAppCount), IntPtr.Zero);
                return _extAppCount;
            }
        }

        /// <summary>
        /// This is EWCallbackExternalAppCount
        /// </summary>
        /// <param name="hWND">This param contains Window Handle</param>
        /// <param name="lparam">This param contains lparam</param>
        /// <returns>returns true or false</returns>
        private bool EWCallbackExternalAppCount(IntPtr hWND, IntPtr lparam)
        {
            if (ExternalApplication.IsManageable(hWND, true))
            {
                _extAppCount++;
            }

            return true;
        }

        /// <summary>
        /// This method will find External Active App
        /// </summary>
        /// <returns>Returns external application</returns>
        private ExternalApplication FindExtActiveApp()
        {
            _activeApp = NativeMethods.GetForegroundWindow();
            if (!ExternalApplication.IsManageable(_activeApp, true))
            {
                _activeApp = IntPtr.Zero;

                // it will go one by one application and get foreground non active application
                NativeMethods.EnumWindows(new EnumWindowsDelegate(EWCallbackGetActiveApp), IntPtr.Zero);
            }

            return new ExternalApplication(_activeApp);
        }

        /// <summary>
        /// This is EWCallbackGetActiveApp
        /// </summary>
        /// <param name="hWND">This param contains Window Handle</param>
        /// <param name="lparam">This param contains lparam</param>
        /// <returns>returns true or false</returns>
        private bool EWCallbackGetActiveApp(IntPtr hWND, IntPtr lparam)
        {
            if (ExternalApplication.IsManageable(hWND, true))
            {
                if (_selectedThumbnailApp != null && _selectedThumbnailApp.Equals(hWND))
                {
                    return true;
                }

                _activeApp = hWND;
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method will store all open External application in to database.
        /// </summary>
        public void StoreAllOpenExtAppInDatabase()
        {
            // get list of app which is preparing to load
            List<ExternalApplication> tempList = _allExtAppList.Where(val => val.IsLaunchedNeverFocusedYet).ToList();
            _allExtAppList.Clear();
            _allExtAppList = tempList.ToList();

            NativeMethods.EnumWindows(new EnumWindowsDelegate(EWCallbackGetEachOpenExtApp), IntPtr.Zero);
        }

        /// <summary>
        /// This method will get each open External application and store in to database
        /// </summary>
        /// <param name="hWND">This param contains window handle</param>
        /// <param name="lparam">This param contains lparam</param>
        /// <returns>Returns true or false</returns>
        private bool EWCallbackGetEachOpenExtApp(IntPtr hWND, IntPtr lparam)
        {
            if (!ExternalApplication.IsManageable(hWND, false))
            {
                return true;
            }

            AddInAllExternalAppList(new ExternalApplication(hWND), ExternalApplication.IsWindowCloaked(hWND));

            return true;
        }

        /// <summary>
        /// This method will get Split Screen Non Active App List
        /// </summary>
        /// <returns>returns non active applications list</returns>
        public List<ExternalApplication> GetSplitScreenNonActiveAppList()
        {
            try
            {
                // return list of applications except fresh non focused app
                return _allExtAppList.
                    Where(val => val.Equals(_selectedThumbnailApp) == false).
                    Where(val => val.IsLaunchedNeverFocusedYet == false).ToList();
            }
            catch
            {
                List<ExternalApplication> localList = new List<ExternalApplication>();
                foreach (ExternalApplication extapp in _allExtAppList.ToList())
                {
                    if (extapp.IsLaunchedNeverFocusedYet)
                    {
                        continue;
                    }

                    if (_selectedThumbnailApp == null || extapp.Equals(_selectedThumbnailApp) == false)
                    {
                        localList.Add(extapp);
                    }
                }

                return localList.ToList();
            }
        }

        /// <summary>
        /// This method will set single screen app list
        /// </summary>
        public void SetSingleScreenAppList()
        {
            _singleScreenAppList.Clear();
            foreach (ExternalApplication item in _allExtAppList.ToList())
            {
                // if this is fresh or never focused external application
                if (item.IsLaunchedNeverFocusedYet)
                {
                    continue;
                }

                item.SaveCurrentWindowArea();
                item.SaveCurrentWindowState();

                AddSingleScreenApp(item);
            }
        }

        /// <summary>
        /// This method will return single screen app list
        /// </summary>
        /// <returns>Returns single screen app list</returns>
        public List<ExternalApplication> GetSingleScreenAppList()
        {
            return _singleScreenAppList.ToList();
        }

        /// <summary>
        /// This method will Add External Application, in Single Screen Database
        /// </summary>
        /// <param name="extapp">This param contains External Application</param>
        public void AddSingleScreenApp(ExternalApplication extapp)
        {
            if (IsInSingleScreenAppList(extapp))
            {
                UpdateSingleScreenApp(extapp);
            }
            else
            {
                _singleScreenAppList.Add(extapp);
            }
        }

        /// <summary>
        /// This method will update Single Screen app
        /// </summary>
        /// <param name="extapp">This param contains External Application</param>
        public void UpdateSingleScreenApp(ExternalApplication extapp)
        {
            if (IsInSingleScreenAppList(extapp))
            {
                for (int index = 0; index < _singleScreenAppList.Count; index++)
                {
                    if (_singleScreenAppList[index].Equals(extapp))
                    {
                        _singleScreenAppList[index] = extapp;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This method will Is in Single Screen App List
        /// </summary>
        /// <param name="extapp">This param contains External Application</param>
        /// <returns>Returns bool value</returns>
        public bool IsInSingleScreenAppList(ExternalApplication extapp)
        {
            return _singleScreenAppList.Where(val => val.Equals(extapp)).FirstOrDefault() != null;
        }

        /// <summary>
        /// This method will Get all External Application stored in database.
        /// </summary>
        /// <returns>Returns List External Application</returns>
        public List<ExternalApplication> GetAllExternalAppList()
        {
            return _allExtAppList.ToList();
        }

        /// <summary>
        /// This method will get All External Application stored in database
        /// </summary>
        /// <param name="extapp">This param contains External Apaplication</param>
        /// <returns>Returns null or External Application</returns>
        public ExternalApplication GetExtAppInAllExternalAppList(ExternalApplication extapp)
        {
            if (!IsAppInAllExtAppList(extapp))
            {
                return null;
            }

            try
            {
                return _allExtAppList.Where(val => val.Equals(extapp)).FirstOrDefault();
            }
            catch
            {
                for (int index = 0; index < _allExtAppList.Count; index++)
                {
                    if (_allExtAppList[index].Equals(extapp))
                    {
                        return _allExtAppList[index];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This method will add External Application, in All External Application database
        /// </summary>
        /// <param name="extapp">This param contains External Application</param>
        /// <param name="isLaunchedNeverFocusedYet">This param contains is Launched Never Focused Yet</param>
        /// <returns>Returns bool value</returns>
        public bool AddInAllExternalAppList(ExternalApplication extapp, bool isLaunchedNeverFocusedYet)
        {
            if (IsAppInAllExtAppList(extapp))
            {
                return false;
            }

            // set flag of the app as whether it is fresh new app, was focused at least once
            // also at this point, it know whether app is maximized by default
            extapp.SetIsLaunchedNeverFocusedYet(isLaunchedNeverFocusedYet);

            _allExtAppList.Add(extapp);
            return true;
        }

        /// <summary>
        /// This method will update All External Application, in All External Application database
        /// </summary>
        /// <param name="extapp">This param contains External Application</param>
        /// <param name="isLaunchedNeverFocusedYet">This param contains is Launched Never Focused Yet</param>
        /// <returns>Returns bool value</returns>
        public bool UpdateAllExternalAppList(ExternalApplication extapp, bool isLaunchedNeverFocusedYet)
        {
            if (!IsAppInAllExtAppList(extapp))
            {
                return false;
            }

            try
            {
                ExternalApplication localextapp = _allExtAppList.Where(val => val.Equals(extapp)).FirstOrDefault();
                if (localextapp == null)
                {
                    return false;
                }

                localextapp.SetIsLaunchedNeverFocusedYet(isLaunchedNeverFocusedYet);
            }
            catch
            {
                for (int index = 0; index < _allExtAppList.Count; index++)
                {
                    if (_allExtAppList[index].Equals(extapp))
                    {
                        _allExtAppList[index].SetIsLaunchedNeverFocusedYet(isLaunchedNeverFocusedYet);
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This method will remove External Application
        /// </summary>
        /// <param name="extapp">This param contains External Application</param>
        /// <returns>Returns boolean value</returns>
        public bool RemoveInAllExternalAppList(ExternalApplication extapp)
        {
            if (!IsAppInAllExtAppList(extapp))
            {
                return false;
            }

            try
            {
                _allExtAppList = _allExtAppList.Where(val => val.Equals(extapp) == false).ToList();
            }
            catch
            {
                for (int index = 0; index < _allExtAppList.Count; index++)
                {
                    if (_allExtAppList[index].Equals(extapp))
                    {
                        _allExtAppList.RemoveAt(index);
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This method will remove External Application
        /// </summary>
        /// <param name="hWND">This param contains hWND</param>
        /// <returns>Returns boolean value</returns>
        public bool RemoveInAllExternalAppList(IntPtr hWND)
        {
            ExternalApplication objTemp = new ExternalApplication(hWND);
            return RemoveInAllExternalAppList(objTemp);
        }

        /// <summary>
        /// This method will Is App In All External Application
        /// </summary>
        /// <param name="extapp">This param contains External Application</param>
        /// <returns>Returns bool value</returns>
        public bool IsAppInAllExtAppList(ExternalApplication extapp)
        {
            if (_allExtAppList.Count < 1)
            {
                return false;
            }

            try
            {
                return _allExtAppList.Where(val => val.Equals(extapp)).FirstOrDefault() != null;
            }
            catch
            {
                foreach (ExternalApplication existingExtApp in _allExtAppList.ToList())
                {
                    if (existingExtApp.Equals(extapp))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// This method will Get Found Existing Same App
        /// </summary>
        /// <param name="newlyopenapp">This param contains External Application</param>
        /// <returns>This param contains External Application</returns>
        public ExternalApplication GetFoundExistingSameApp(ExternalApplication newlyopenapp)
        {
            NativeMethods.EnumWindows(new EnumWindowsDelegate(EWCallbackFindExistingSameApp), newlyopenapp.HWND);
            return _existingSameApp;
        }

        /// <summary>
        /// This is EWCallbackFindExistingSameApp method to find existing Same App
        /// </summary>
        /// <param name="existingApphWND">This param contains existing application</param>
        /// <param name="newlyOpenAppHWND">This param contains Window handler of newly open app</param>
        /// <returns>returns true or false</returns>
        public bool EWCallbackFindExistingSameApp(IntPtr existingApphWND, IntPtr newlyOpenAppHWND)
        {
            _existingSameApp = null;

            if (!ExternalApplication.IsManageable(existingApphWND, true))
            {
                return true;
            }

            if (existingApphWND == newlyOpenAppHWND)
            {
                return true;
            }

            if (ExternalApplication.IsMaximizeState(existingApphWND))
            {
                return true;
            }

            if (ExternalApplication.IsApplicationFrameHost(newlyOpenAppHWND))
            {
                if (ExternalApplication.GetUIElementCurrentName(newlyOpenAppHWND) !=
                    ExternalApplication.GetUIElementCurrentName(existingApphWND))
                {
                    return true;
                }
            }
            else if (ExternalApplication.GetProcessName(newlyOpenAppHWND) !=
                        ExternalApplication.GetProcessName(existingApphWND))
            {
                return true;
            }

            _existingSameApp = new ExternalApplication(existingApphWND);
            return false;
        }
    }
}
