using Android.Shared.Sources.Utilities;
using Java.IO;
using Java.Lang;
using Exception = Java.Lang.Exception;
using Object = Java.Lang.Object;
using String = System.String;

namespace Android.Shared.Sources.Utilities
{
    public class ExecuteAsRootBase
    {

        /// <summary>
        /// Returns true only when "su" starts and its shell answers "id" with a line containing
        /// "uid=0". Any exception gives false.
        /// </summary>
        public static bool canRunRootCommands()
        {
            bool retval = false;
            try
            {
                // Exec throws when no su binary can be run. The catch below turns that into false.
                var suP = global::Java.Lang.Runtime.GetRuntime().Exec("su");
                var os = new DataOutputStream(suP.OutputStream);
                var inputStream = new BufferedReader(new InputStreamReader(suP.InputStream));

                if (null != os && null != inputStream)
                {
                    //Getting the id of the current user to check if this is root
                    os.WriteBytes("id\n");
                    os.Flush();

                    // ReadLine waits until the su shell writes a line or closes its output.
                    String currUid = inputStream.ReadLine();

                    var exitSu = false;


                    // Null means su ended without answering, so no exit command is sent to it.
                    if (null == currUid)
                    {
                        retval = false;
                        exitSu = false;
                    }
                    else if (true == currUid.Contains("uid=0"))
                    {
                        retval = true;
                        exitSu = true;
                    }
                    else
                    {
                        retval = false;
                        exitSu = true;
                    }
                    // A shell that answered is still open, so it is told to exit.
                    if (exitSu)
                    {
                        os.WriteBytes("exit\n");
                        os.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                retval = false;
                // Can't get root !
                // Probably broken pipe exception on trying to write to output stream (os) after su failed, meaning that the device is not rooted

            }
            return retval;

        }
    }
}
