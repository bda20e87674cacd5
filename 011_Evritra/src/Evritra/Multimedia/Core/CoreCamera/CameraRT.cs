/*
 * Reads and adjusts contrast, brightness and exposure on front- and back-panel video capture
 * devices through Windows MediaCapture. Each operation enumerates the video capture devices, opens
 * a short-lived MediaCapture for each device on the requested panel, works through its
 * VideoDeviceController, and then disposes the capture. The public methods are synchronous: they
 * store their arguments and a result list in instance fields, then block on a private async worker
 * through AsyncHelper.RunSync. That worker reads those fields and appends to the result list.
 * Enumeration of cameras and their capability ranges runs once and is cached in a list that
 * Cameras returns and GetCameraContext searches. Exceptions are logged through TraceCore rather
 * than rethrown, so callers get partial or empty results instead of errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Evritra.Multimedia.Core.Trace;
using static Evritra.Multimedia.Contracts.Camera.CameraTypes;

namespace Evritra.Multimedia.Core.CoreCamera
{
    /// <summary>
    /// Keeps no device open between calls, so each public call reopens the device. Per-call
    /// arguments and results live in fields, so overlapping calls on one instance would share them.
    /// </summary>
    public sealed class CameraRT
    {

        /// <summary>
        /// _optionsGet and _resultsGet carry the option names and the read results from
        /// GetMediaControl to InitializeCameraForGet. GetMediaControl replaces both on each call,
        /// so a list it returned earlier is not touched by later calls.
        /// </summary>
        List<string> _optionsGet = new List<string>();
        List<CameraMediaControlContext> _resultsGet = new List<CameraMediaControlContext>();

        /// <summary>
        /// _optionsSet and _resultsSet play the same role for SetMediaControl and
        /// InitializeCameraForSet. Here each requested option also holds its target value.
        /// </summary>
        List<CameraMediaControlContext> _optionsSet = new List<CameraMediaControlContext>();
        List<CameraMediaControlContext> _resultsSet = new List<CameraMediaControlContext>();

        /// <summary>
        /// One list is reused by every ResetMediaControl call: it is cleared, not replaced. A list
        /// returned by one reset is therefore emptied and refilled by the next reset.
        /// </summary>
        List<CameraMediaControlContext> _resultsReset = new List<CameraMediaControlContext>();
  
        /// <summary>
        /// Set only after enumeration finishes without an outer exception. While it is false, every
        /// access to Cameras or GetCameraContext reruns Initialize.
        /// </summary>
        private bool _init = false;
        /// <summary>
        /// Panel chosen by the last public get, set or reset call. The private workers compare each
        /// device's enclosure panel against it.
        /// </summary>
        Panel _panel;

        /// <summary>
        /// Builds _camContextList. For each video capture device on the front or back panel it
        /// opens a video-only MediaCapture and copies the min, max, step, default and auto support
        /// of contrast, brightness and exposure into a CameraContext. It then disposes the capture.
        /// Devices on any other panel are not added.
        /// </summary>
        private async Task Initialize()
        {
            // This guard makes the enumeration run once per instance; later calls return at once
            // and leave the cached list as it is.
            if (!_init)
            {
                try
                {
                    DeviceInformationCollection capDevices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

                    foreach (DeviceInformation item in capDevices)
                    {
                        // The per-device try stops one device that fails to open or report
                        // capabilities from blocking the others. The failure is logged and that
                        // device is left out of the list.
                        try
                        {
                            // The front and back branches differ only in their trace labels and
                            // the CameraLocation they store.
                            if (item.EnclosureLocation.Panel == Panel.Front)
                            {
                                TraceCore.Verbose("FrontName = " + item.Name);
                                TraceCore.Verbose("FrontID = " + item.Id);

                                MediaCapture mc = new MediaCapture();
                                // Only the video stream is requested, and the device is chosen by
                                // its enumeration Id, so the controller read below belongs to this
                                // device.
                                var mcs = new MediaCaptureInitializationSettings
                                {
                                    AudioDeviceId = "",
                                    VideoDeviceId = item.Id,
                                    StreamingCaptureMode = StreamingCaptureMode.Video,
                                    PhotoCaptureSource = PhotoCaptureSource.Auto
                                };

                                // InitializeAsync must complete before VideoDeviceController is
                                // read, because the capability values come from the opened device.
                                await mc.InitializeAsync(mcs);

                                VideoDeviceController _videoDeviceControllerFront = mc.VideoDeviceController;

                                // Each information block repeats the device name and Id alongside
                                // its Min, Max, Step, Default and auto-support values.
                                _camContextList.Add(new CameraContext()
                                {
                                    FriendlyName = item.Name,
                                    SymbolicId = item.Id,
                                    Location = CameraLocation.Front,
                                    ContrastInfo = new ContrastInformation()
                                    {
                                        FriendlyName = item.Name,
                                        Id = item.Id,
                                        Minimum = _videoDeviceControllerFront.Contrast.Capabilities.Min,
                                        Maximum = _videoDeviceControllerFront.Contrast.Capabilities.Max,
                                        Delta = _videoDeviceControllerFront.Contrast.Capabilities.Step,
                                        Default = _videoDeviceControllerFront.Contrast.Capabilities.Default,
                                        AutoModeSupported = _videoDeviceControllerFront.Contrast.Capabilities.AutoModeSupported
                                    },
                                    BrightnessInfo = new BrightnessInformation()
                                    {
                                        FriendlyName = item.Name,
                                        Id = item.Id,
                                        Minimum = _videoDeviceControllerFront.Brightness.Capabilities.Min,
                                        Maximum = _videoDeviceControllerFront.Brightness.Capabilities.Max,
                                        Delta = _videoDeviceControllerFront.Brightness.Capabilities.Step,
                                        Default = _videoDeviceControllerFront.Brightness.Capabilities.Default,
                                        AutoModeSupported = _videoDeviceControllerFront.Brightness.Capabilities.AutoModeSupported
                                    },
                                    ExposureInfo = new ExposureInformation()
                                    {
                                        FriendlyName = item.Name,
                                        Id = item.Id,
                                        Minimum = _videoDeviceControllerFront.Exposure.Capabilities.Min,
                                        Maximum = _videoDeviceControllerFront.Exposure.Capabilities.Max,
                                        Delta = _videoDeviceControllerFront.Exposure.Capabilities.Step,
                                        Default = _videoDeviceControllerFront.Exposure.Capabilities.Default,
                                        AutoModeSupported = _videoDeviceControllerFront.Exposure.Capabilities.AutoModeSupported
                                    }
                                });

                                // The capture is released as soon as the capabilities are copied.
                                // The CameraContext keeps only the copied numbers and flags, not
                                // the controller.
                                mc.Dispose();
                            }
                            else if (item.EnclosureLocation.Panel == Panel.Back)
                            {
                                TraceCore.Verbose("RearName = " + item.Name);
                                TraceCore.Verbose("RearID = " + item.Id);

                                MediaCapture mc = new MediaCapture();
                                var mcs = new MediaCaptureInitializationSettings
                                {
                                    AudioDeviceId = "",
                                    VideoDeviceId = item.Id,
                                    StreamingCaptureMode = StreamingCaptureMode.Video,
                                    PhotoCaptureSource = PhotoCaptureSource.Auto
                                };

                                await mc.InitializeAsync(mcs);

                                VideoDeviceController _videoDeviceControllerBack = mc.VideoDeviceController;

                                _camContextList.Add(new CameraContext()
                                {
                                    FriendlyName = item.Name,
                                    SymbolicId = item.Id,
                                    Location = CameraLocation.Back,
                                    ContrastInfo = new ContrastInformation()
                                    {
                                        FriendlyName = item.Name,
                                        Id = item.Id,
                                        Minimum = _videoDeviceControllerBack.Contrast.Capabilities.Min,
                                        Maximum = _videoDeviceControllerBack.Contrast.Capabilities.Max,
                                        Delta = _videoDeviceControllerBack.Contrast.Capabilities.Step,
                                        Default = _videoDeviceControllerBack.Contrast.Capabilities.Default,
                                        AutoModeSupported = _videoDeviceControllerBack.Contrast.Capabilities.AutoModeSupported
                                    },
                                    BrightnessInfo = new BrightnessInformation()
                                    {
                                        FriendlyName = item.Name,
                                        Id = item.Id,
                                        Minimum = _videoDeviceControllerBack.Brightness.Capabilities.Min,
                                        Maximum = _videoDeviceControllerBack.Brightness.Capabilities.Max,
                                        Delta = _videoDeviceControllerBack.Brightness.Capabilities.Step,
                                        Default = _videoDeviceControllerBack.Brightness.Capabilities.Default,
                                        AutoModeSupported = _videoDeviceControllerBack.Brightness.Capabilities.AutoModeSupported
                                    },
                                    ExposureInfo = new ExposureInformation()
                                    {
                                        FriendlyName = item.Name,
                                        Id = item.Id,
                                        Minimum = _videoDeviceControllerBack.Exposure.Capabilities.Min,
                                        Maximum = _videoDeviceControllerBack.Exposure.Capabilities.Max,
                                        Delta = _videoDeviceControllerBack.Exposure.Capabilities.Step,
                                        Default = _videoDeviceControllerBack.Exposure.Capabilities.Default,
                                        AutoModeSupported = _videoDeviceControllerBack.Exposure.Capabilities.AutoModeSupported
                                    }
                                });

                                mc.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            TraceCore.Verbose(ex.Message);
                            TraceCore.Verbose(ex.StackTrace);
                        }
                    }

                    // This line is reached even when some devices failed in the inner catch, so
                    // those devices are not retried later. Only a failure of the enumeration
                    // itself leaves _init false, which allows a retry on the next access.
                    _init = true;
                }
                catch (Exception ex)
                {
                    TraceCore.Verbose(ex.Message);
                    TraceCore.Verbose(ex.StackTrace);
                }
            }
        }

        List<CameraContext> _camContextList = new List<CameraContext>();
        /// <summary>
        /// Runs Initialize on access and blocks until it ends. It then returns the cached list
        /// itself rather than a copy, so changes a caller makes to it are seen by GetCameraContext.
        /// </summary>
        public List<CameraContext> Cameras
        {
            get
            {
                AsyncHelper.RunSync(() => this.Initialize());
                return _camContextList;
            }
        }

        /// <summary>
        /// Returns the last cached camera whose Location equals loc, because the loop keeps
        /// overwriting c and never stops early. It returns null when nothing matches, for example
        /// when enumeration failed and the list is empty.
        /// </summary>
        public CameraContext GetCameraContext(CameraLocation loc)
        {
            AsyncHelper.RunSync(() => Initialize());
            CameraContext c = null;
            foreach (var item in _camContextList)
            {
                if (item.Location == loc)
                {
                    c =  item;
                }
            }
            return c;
        }

        /// <summary>
        /// Reads the current value of each option named in _optionsGet from every device on _panel.
        /// It appends one result per recognized name per device to _resultsGet. Devices with no
        /// enclosure location are passed over by the null check.
        /// </summary>
        private async Task InitializeCameraForGet()
        {
            try
            {
                DeviceInformationCollection capDevices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

                foreach (DeviceInformation item in capDevices)
                {
                    // With two devices on the same panel, both are opened in turn and each adds
                    // its own set of results.
                    if (item.EnclosureLocation != null && item.EnclosureLocation.Panel == _panel)
                    {
                        TraceCore.Verbose("Name = " + item.Name);
                        TraceCore.Verbose("ID = " + item.Id);

                        MediaCapture mc = new MediaCapture();
                        var mcs = new MediaCaptureInitializationSettings
                        {
                            AudioDeviceId = "",
                            VideoDeviceId = item.Id,
                            StreamingCaptureMode = StreamingCaptureMode.Video,
                            PhotoCaptureSource = PhotoCaptureSource.Auto
                        };

                        await mc.InitializeAsync(mcs);


                        VideoDeviceController _videoDeviceController = mc.VideoDeviceController;

                        // Results follow the order of _optionsGet. A name matching none of the
                        // three controls adds nothing, and a repeated name is read and added
                        // again. For example, ["Brightness", "Zoom", "Contrast"] yields two
                        // entries for one device: Brightness, then Contrast.
                        foreach (string op in _optionsGet)
                        {
                            // string.Compare without options is case-sensitive, so "contrast" does
                            // not match this branch.
                            if (string.Compare(op, "Contrast") == 0)
                            {
                                double cValue = 0.0;
                                // When TryGetValue fails the entry still appears, with State false
                                // and Value NaN. This lets the caller tell an unreadable control
                                // from one that was not requested.
                                if (_videoDeviceController.Contrast.TryGetValue(out cValue))
                                {
                                    _resultsGet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Contrast",
                                        State = true,
                                        Value = cValue
                                    });
                                }
                                else
                                {
                                    _resultsGet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Contrast",
                                        State = false,
                                        Value = Double.NaN
                                    });
                                }
                                
                            }

                            // The brightness and exposure branches follow the same read-and-record
                            // pattern as contrast.
                            if (string.Compare(op, "Brightness") == 0)
                            {
                                double bValue = 0.0;
                                if (_videoDeviceController.Brightness.TryGetValue(out bValue))
                                {
                                    _resultsGet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Brightness",
                                        State = true,
                                        Value = bValue
                                    });
                                }
                                else
                                {
                                    _resultsGet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Brightness",
                                        State = false,
                                        Value = Double.NaN
                                    });
                                }
                            }

                            if (string.Compare(op, "Exposure") == 0)
                            {
                                double eValue = 0.0;
                                if (_videoDeviceController.Exposure.TryGetValue(out eValue))
                                {
                                    _resultsGet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Exposure",
                                        State = true,
                                        Value = eValue
                                    });
                                }
                                else
                                {
                                    _resultsGet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Exposure",
                                        State = false,
                                        Value = Double.NaN
                                    });
                                }
                            }
                        }


                        // Disposed after every option is read for this device, before the loop
                        // moves to the next matching device.
                        mc.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceCore.Verbose(ex.Message);
                TraceCore.Verbose(ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps loc to a Panel, stores the option names and a new result list in fields, and blocks
        /// on InitializeCameraForGet. The returned list holds whatever the worker appended.
        /// </summary>
        public List<CameraMediaControlContext> GetMediaControl(CameraLocation loc, List<string> options)
        {
            // Only Front and Back are mapped. Any other location makes the lookup throw
            // KeyNotFoundException, which the catch below logs.
            Dictionary<CameraLocation, Panel> location = new Dictionary<CameraLocation, Panel>()
            {
                {CameraLocation.Front, Panel.Front},
                {CameraLocation.Back, Panel.Back}
            };

            try
            {
                // The caller's list is stored by reference, not copied, and the worker reads it
                // while it runs.
                _optionsGet = options;
                _panel = location[loc];
                _resultsGet = new List<CameraMediaControlContext>();
                // RunSync blocks the calling thread until the worker finishes. An empty result can
                // mean no device on the panel, no recognized option, or a failure that was logged.
                AsyncHelper.RunSync(() => this.InitializeCameraForGet());
            }
            catch (Exception ex)
            {
                TraceCore.Verbose(ex.Message);
                TraceCore.Verbose(ex.StackTrace);
            }
            return _resultsGet;
        }




        /// <summary>
        /// Writes each requested value to the matching control of every device on _panel. It
        /// appends one result per recognized option per device to _resultsSet.
        /// </summary>
        private async Task InitializeCameraForSet()
        {
            try
            {
                DeviceInformationCollection capDevices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

                foreach (DeviceInformation item in capDevices)
                {
                    if (item.EnclosureLocation != null && item.EnclosureLocation.Panel == _panel)
                    {
                        TraceCore.Verbose("Name = " + item.Name);
                        TraceCore.Verbose("ID = " + item.Id);

                        MediaCapture mc = new MediaCapture();
                        var mcs = new MediaCaptureInitializationSettings
                        {
                            AudioDeviceId = "",
                            VideoDeviceId = item.Id,
                            StreamingCaptureMode = StreamingCaptureMode.Video,
                            PhotoCaptureSource = PhotoCaptureSource.Auto
                        };

                        await mc.InitializeAsync(mcs);

                        VideoDeviceController _videoDeviceController = mc.VideoDeviceController;
                        // Options are applied in list order. If an option name appears twice, the
                        // later value is the last one written.
                        foreach (CameraMediaControlContext op in _optionsSet)
                        {
                            if (string.Compare(op.Option, "Contrast") == 0)
                            {
                                // Auto mode is switched off first where supported, so the control
                                // is in manual mode when the value is written. The TrySetAuto
                                // result is not checked.
                                if (_videoDeviceController.Contrast.Capabilities.AutoModeSupported)
                                {
                                    _videoDeviceController.Contrast.TrySetAuto(false);
                                }

                                // On success the entry echoes the requested value rather than
                                // reading it back. For example, Contrast 50 accepted yields
                                // (Contrast, true, 50). On failure, such as a value the device
                                // rejects, State is false and Value is NaN.
                                if (_videoDeviceController.Contrast.TrySetValue(op.Value))
                                {
                                    _resultsSet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Contrast",
                                        State = true,
                                        Value = op.Value
                                    });
                                }
                                else
                                {
                                    _resultsSet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Contrast",
                                        State = false,
                                        Value = Double.NaN
                                    });
                                }

                            }

                            // The brightness and exposure branches follow the same sequence:
                            // disable auto, write the value, record the result.
                            if (string.Compare(op.Option, "Brightness") == 0)
                            {
                                if (_videoDeviceController.Brightness.Capabilities.AutoModeSupported)
                                {
                                    _videoDeviceController.Brightness.TrySetAuto(false);
                                }

                                if (_videoDeviceController.Brightness.TrySetValue(op.Value))
                                {
                                    _resultsSet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Brightness",
                                        State = true,
                                        Value = op.Value
                                    });
                                }
                                else
                                {
                                    _resultsSet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Brightness",
                                        State = false,
                                        Value = Double.NaN
                                    });
                                }
                            }

                            if (string.Compare(op.Option, "Exposure") == 0)
                            {
                                if (_videoDeviceController.Exposure.Capabilities.AutoModeSupported)
                                {
                                    _videoDeviceController.Exposure.TrySetAuto(false);
                                }

                                if (_videoDeviceController.Exposure.TrySetValue(op.Value))
                                {
                                    _resultsSet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Exposure",
                                        State = true,
                                        Value = op.Value
                                    });
                                }
                                else
                                {
                                    _resultsSet.Add(new CameraMediaControlContext()
                                    {
                                        Option = "Exposure",
                                        State = false,
                                        Value = Double.NaN
                                    });
                                }
                            }
                        }

                        // Released after this device's options are written. Any further device on
                        // the same panel then receives the same options.
                        mc.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceCore.Verbose(ex.Message);
                TraceCore.Verbose(ex.StackTrace);
            }
        }

        /// <summary>
        /// Same flow as GetMediaControl, except that the options carry target values. It stores
        /// them and a new result list, then blocks on InitializeCameraForSet.
        /// </summary>
        public List<CameraMediaControlContext> SetMediaControl(CameraLocation loc, List<CameraMediaControlContext> options)
        {
            Dictionary<CameraLocation, Panel> location = new Dictionary<CameraLocation, Panel>()
            {
                {CameraLocation.Front, Panel.Front},
                {CameraLocation.Back, Panel.Back}
            };

            try
            {
                _optionsSet = options;
                // A location outside the map throws here before the result list is replaced, and
                // the catch below logs it.
                _panel = location[loc];
                _resultsSet = new List<CameraMediaControlContext>();
                AsyncHelper.RunSync(() => this.InitializeCameraForSet());
            }
            catch (Exception ex)
            {
                TraceCore.Verbose(ex.Message);
                TraceCore.Verbose(ex.StackTrace);
            }
            return _resultsSet;
        }

        /// <summary>
        /// Returns every device on _panel to its reported defaults. It writes the default contrast,
        /// brightness and exposure, then turns auto mode back on for each control that supports it.
        /// Each step appends an entry to _resultsReset.
        /// </summary>
        private async Task InitializeCameraForReset()
        {
            try
            {
                DeviceInformationCollection capDevices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

                foreach (DeviceInformation item in capDevices)
                {
                    if (item.EnclosureLocation.Panel == _panel)
                    {
                        TraceCore.Verbose("Name = " + item.Name);
                        TraceCore.Verbose("ID = " + item.Id);

                        MediaCapture mc = new MediaCapture();
                        var mcs = new MediaCaptureInitializationSettings
                        {
                            AudioDeviceId = "",
                            VideoDeviceId = item.Id,
                            StreamingCaptureMode = StreamingCaptureMode.Video,
                            PhotoCaptureSource = PhotoCaptureSource.Auto
                        };

                        await mc.InitializeAsync(mcs);

                        VideoDeviceController _videoDeviceController = mc.VideoDeviceController;

                        // Each default entry records whether TrySetValue accepted the default, and
                        // sets Value to that default whatever the outcome.
                        _resultsReset.Add(new CameraMediaControlContext()
                        {
                            Option = "default-contrast",
                            State = _videoDeviceController.Contrast.TrySetValue(_videoDeviceController.Contrast.Capabilities.Default),
                            Value = _videoDeviceController.Contrast.Capabilities.Default
                        });

                        _resultsReset.Add(new CameraMediaControlContext()
                        {
                            Option = "default-brightness",
                            State = _videoDeviceController.Brightness.TrySetValue(_videoDeviceController.Brightness.Capabilities.Default),
                            Value = _videoDeviceController.Brightness.Capabilities.Default
                        });

                        _resultsReset.Add(new CameraMediaControlContext()
                        {
                            Option = "default-exposure",
                            State = _videoDeviceController.Exposure.TrySetValue(_videoDeviceController.Exposure.Capabilities.Default),
                            Value = _videoDeviceController.Exposure.Capabilities.Default
                        });

                        // Auto modes are enabled after the defaults are written, undoing the
                        // auto-off step of InitializeCameraForSet. Value 1 marks an auto-on entry,
                        // and State holds the TrySetAuto result. A device with auto support on all
                        // three controls yields six entries; one with no auto support yields
                        // three.
                        if (_videoDeviceController.Contrast.Capabilities.AutoModeSupported)
                        {
                            _resultsReset.Add(new CameraMediaControlContext()
                            {
                                Option = "auto-contrast",
                                State = _videoDeviceController.Contrast.TrySetAuto(true),
                                Value = 1
                            });
                        }

                        if (_videoDeviceController.Brightness.Capabilities.AutoModeSupported)
                        {
                            _resultsReset.Add(new CameraMediaControlContext()
                            {
                                Option = "auto-brightness",
                                State = _videoDeviceController.Brightness.TrySetAuto(true),
                                Value = 1
                            });
                        }

                        if (_videoDeviceController.Exposure.Capabilities.AutoModeSupported)
                        {
                            _resultsReset.Add(new CameraMediaControlContext()
                            {
                                Option = "auto-exposure",
                                State = _videoDeviceController.Exposure.TrySetAuto(true),
                                Value = 1
                            });
                        }

                        // Released once both the default and the auto steps are done for this
                        // device.
                        mc.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceCore.Verbose(ex.Message);
                TraceCore.Verbose(ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps loc to a Panel, empties the shared reset list and blocks on
        /// InitializeCameraForReset. It returns that same list instance every time.
        /// </summary>
        public List<CameraMediaControlContext> ResetMediaControl(CameraLocation loc)
        {
            Dictionary<CameraLocation, Panel> location = new Dictionary<CameraLocation, Panel>()
            {
                {CameraLocation.Front, Panel.Front},
                {CameraLocation.Back, Panel.Back}
            };

            try
            {
                _panel = location[loc];
                // Clearing is needed because the worker only appends, so without it entries from
                // earlier resets would pile up.
                _resultsReset.Clear();
                AsyncHelper.RunSync(() => this.InitializeCameraForReset());
            }
            catch (Exception ex)
            {
                TraceCore.Verbose(ex.Message);
                TraceCore.Verbose(ex.StackTrace);
            }
            return _resultsReset;
        }

    }
}
