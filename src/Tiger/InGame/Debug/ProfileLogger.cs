/*
 * Starts and stops Unity Profiler binary logging to a file under persistentDataPath. IsRecording
 * reflects the global Profiler.enabled flag, so it also reports recording that was started
 * elsewhere. Destroying the component ends recording.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Profiling;
using System.Text;

#pragma warning disable 1591
namespace Tiger.InGame.Debug
{
    public class ProfileLogger : MonoBehaviour
    {
        public bool IsRecording { get { return Profiler.enabled; } }


        void OnDestroy()
        {
            RecordEnd();
        }


        //記録開始
        public void RecordBegin()
        {
            Profiler.logFile = Path.Combine(Application.persistentDataPath, MakeFileName("Profiled"));
            Profiler.enabled = true;
            Profiler.enableBinaryLog = true;
        }


        //記録終了
        public void RecordEnd()
        {
            Profiler.logFile = string.Empty;
            Profiler.enabled = false;
            Profiler.enableBinaryLog = false;
        }



        string MakeFileName( string prefix )
        {
            DateTime now = DateTime.Now;

            StringBuilder sb = new StringBuilder(prefix);

            // The file name is the prefix, then an underscore and a timestamp, then .log. Each
            // start therefore gets its own file unless two starts fall in the same second.
            sb.Append(now.ToString("_yyMMdd_hhmmss"));
            sb.Append(".log");

            return sb.ToString();
        }
    }
}
