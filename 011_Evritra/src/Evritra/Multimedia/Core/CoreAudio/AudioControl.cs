/*
 * A lazily created singleton that runs an external audio command tool and forwards default-device
 * provider queries to a native audio object. Each call reads the tool's path from the local
 * machine registry, using the view that matches the operating system's bitness, then runs the tool
 * hidden with the caller's arguments.
 */
using System;
using Microsoft.Win32;
using Evritra.Multimedia.Native.Dispatch;

namespace Evritra.Multimedia.Core.CoreAudio
{
    public sealed class AudioControl
    {
        #region privates

        private NativeAudio _na;

        #endregion

        #region lifecycle

        public static AudioControl Instance
        {
            get { return lazy.Value; }
        }
        private static readonly Lazy<AudioControl> lazy =
            new Lazy<AudioControl>(() => new AudioControl());

        private AudioControl()
        {
            _na = new NativeAudio();
        }
        #endregion

        #region public methods

        public int ExecAudioCmdlineAtomic(string param, bool wait)
        {
            // On 64-bit Windows the 64-bit view is chosen even for a 32-bit process, so the path
            // is not read from the redirected node.
            RegistryView rv = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;

            string audioUtilPath = RegistryAccess.GetString(RegistryHive.LocalMachine, rv, @"SOFTWARE\Evritra\Audio\Integrated", "CmdUtil");
            // Whatever ProcessExec reports is returned unchanged.
            int ret = ProcessExec.HiddenExecuteSync(audioUtilPath, param, wait);

            return ret;
        }

        public string GetDefaultMicrophoneSupportedProvider()
        {
            return _na.GetDefaultMicrophoneProvider();
        }

         public string GetDefaultSpeakerSupportedProvider()
        {
            return _na.GetDefaultSpeakerProvider();
        }
        #endregion

    }
}
