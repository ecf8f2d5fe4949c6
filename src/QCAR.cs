using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class QCAR
{

    public enum InitError
    {
        INIT_SUCCESS = 0,
        INIT_ERROR = -1,
        INIT_DEVICE_NOT_SUPPORTED = -2,
    }

    public static InitError CheckInitializationError()
    {
        return (InitError)getInitErrorCode();
    }

    public static bool IsRendererDirty()
    {
       return isRendererDirty() == 1;
    }

    public enum QCARHint
    {
        HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS = 0,
        HINT_IMAGE_TARGET_MULTI_FRAME_ENABLED = 1,
        HINT_IMAGE_TARGET_MILLISECONDS_PER_MULTI_FRAME = 2,

    }

    public static bool SetHint(QCARHint hint, int value)
    {
        return qcarSetHint((int)hint, value) == 1;
    }

    public static bool RequiresAlpha()
    {
        return qcarRequiresAlpha() == 1;
    }

    //Get the library's projection matrix in OpenGL format.
    public static Matrix4x4 GetProjectionGL(float nearPlane, float farPlane, ScreenOrientation screenOrientation)
    {
        float[] matrix = new float[16];

        IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * matrix.Length);

        getProjectionGL(nearPlane, farPlane, data, (int)screenOrientation);

        Marshal.Copy(data, matrix, 0, matrix.Length);

        Matrix4x4 projMatrix = Matrix4x4.identity;

        for (int i = 0; i < matrix.Length; ++i)
        {
            projMatrix[i] = matrix[i];
        }

        Marshal.FreeHGlobal(data);

        return projMatrix;
    }

    #region EXTERNAL_FUNCTIONS

    [DllImport("QCARWrapper", EntryPoint="getInitErrorCode")]
    private static extern int getInitErrorCode();

    [DllImport("QCARWrapper", EntryPoint = "isRendererDirty")]
    private static extern int isRendererDirty();

    [DllImport("QCARWrapper", EntryPoint = "qcarSetHint")]
    private static extern int qcarSetHint(int hint, int value);

    [DllImport("QCARWrapper", EntryPoint = "qcarRequiresAlpha")]
    private static extern int qcarRequiresAlpha();

    [DllImport("QCARWrapper", EntryPoint = "getProjectionGL")]
    private static extern int getProjectionGL(float nearClip, float farClip,[In, Out] IntPtr projMatrix, int screenOrientation);

#if UNITY_IPHONE
    [DllImport("QCARWrapper", EntryPoint = "_setUnityVersionNative")]
#else
    [DllImport("QCARWrapper", EntryPoint = "setUnityVersionNative")]
#endif
    private static extern void setUnityVersionNative(int major, int minor, int change);

    #endregion // EXTERNAL_FUNCTIONS

	#region UNITY_VERSION

	public static void SetUnityVersion()
	{
		int Major = 0, Minor = 0, Change = 0;
		string charsToStrip = "[^0-9]";
		string[] UnityVersionStr = System.Text.RegularExpressions.Regex.Split(Application.unityVersion, charsToStrip);
		if (UnityVersionStr.Length >= 3) {
	    	Major = int.Parse(UnityVersionStr[0]);
	    	Minor = int.Parse(UnityVersionStr[1]);
	    	Change = int.Parse(UnityVersionStr[2]);
		}
		setUnityVersionNative(Major, Minor, Change);
	}

	#endregion // UNITY_VERSION

}
