using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// This class is a wrapper over the native camera device class
/// it exposes all camera device functionality to managed code
/// </summary>
public class CameraDevice
{
    /// <summary>
    /// VIDEO MODE DATA
    /// Warning, LayoutKind needed to ensure marshalling of data 
    /// from and back to native code keeps the same order
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VideoModeData
    {
        /// <summary>
        /// The field order must match the native struct, because of the sequential layout with
        /// 1-byte packing.
        /// </summary>
        public int width;     // Width of the video frame in pixels
        public int height;    // Height of the video frame in pixels
        public float frameRate; // Frame rate of video in fps
    }

    /// <summary>
    /// CAMERA DEVICE MODE
    /// These constants are used by the getVideoMode and selectVideoMode
    /// All other mode values must be greater than or equal to 0
    /// </summary>
    public enum CameraDeviceMode
    {
        /// <summary>
        /// The negative values are presets. Any value of zero or more is read as a native video
        /// mode index.
        /// </summary>
        MODE_DEFAULT  = -1,
        MODE_OPTIMIZE_SPEED = -2,
        MODE_OPTIMIZE_QUALITY = -3
    }

    /// <summary>
    /// FOCUS MODE
    /// These constants are used by the setFocusMode
    /// </summary>
    public enum FocusMode
    {
        FOCUS_MODE_NORMAL           = 0,
        FOCUS_MODE_TRIGGERAUTO      = 1,
        FOCUS_MODE_CONTINUOUSAUTO   = 2,
        FOCUS_MODE_INFINITY         = 3,
        FOCUS_MODE_MACRO            = 4,
    };

    
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceInitCamera();
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceDeinitCamera();
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceStartCamera();
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceStopCamera();
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceGetNumVideoModes();
    [DllImport ("QCARWrapper")]
    private static extern void cameraDeviceGetVideoMode(int idx,
                [In, Out] IntPtr videoMode);
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceSelectVideoMode(int idx);
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceSetFlashTorchMode(int on);
    [DllImport ("QCARWrapper")]
    private static extern int cameraDeviceSetFocusMode(int focusMode);
    [DllImport ("QCARWrapper")]
    private static extern int qcarSetFrameFormat(int format, int enabled);


#region PUBLIC_MEMBER_FUNCTIONS
   
    /// <summary>
    /// Initialize the camera
    /// </summary>
    public bool Init()
    {
        // Native calls return 0 to mean failure; any other value means success.
        if (cameraDeviceInitCamera() == 0)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Deinitialize the camera
    /// </summary>
    public bool Deinit()
    {
        if (cameraDeviceDeinitCamera() == 0)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Start the camera
    /// </summary>
    public bool Start()
    {
        if (cameraDeviceStartCamera() == 0)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Stop the camera
    /// </summary>
    public bool Stop()
    {
        if (cameraDeviceStopCamera() == 0)
            return false;
        else
            return true; 
    }

    /// <summary>
    /// Get the video mode according to the constants
    /// MODE_DEFAULT
    /// MODE_OPTIMIZE_SPEED
    /// MODE_OPTIMIZE_QUALITY
    /// </summary>
    public VideoModeData GetVideoMode(CameraDeviceMode mode)
    {
        // Unmanaged memory is used so the native side can fill in the struct. It is freed as soon
        // as the data has been copied into a managed value.
        IntPtr videoMode = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VideoModeData)));
        // The native result is not checked, so a failed call leaves whatever the unmanaged buffer
        // held.
        cameraDeviceGetVideoMode((int)mode, videoMode);
        VideoModeData data = (VideoModeData) Marshal.PtrToStructure(videoMode, typeof(VideoModeData));
        Marshal.FreeHGlobal(videoMode);
        
        return data;
    }

    /// <summary>
    /// Select the required video mode. This will fail if any images have
    /// been received. Stop and Deinit the camera first
    /// </summary>
    public bool SelectVideoMode(CameraDeviceMode mode)
    {
        if (cameraDeviceSelectVideoMode((int)mode) == 0)
            return false;
        else
            return true; 
    }

    /// <summary>
    /// Switch on or off the flash / torch mode
    /// </summary>
    public bool SetFlashTorchMode(bool on)
    {
        bool status = ( cameraDeviceSetFlashTorchMode(on? 1 : 0) != 0);
        Debug.Log("Toggle flash " + (on? "ON" : "OFF") + " " + (status? "WORKED" : "FAILED"));
        return status;
    }

    /// <summary>
    /// Set the focus mode
    /// </summary>
    public bool SetFocusMode(FocusMode mode)
    {
        bool status = (cameraDeviceSetFocusMode((int)mode) != 0);
        Debug.Log("Requested Focus mode " + mode + (status ? " successfully." : ".  Not supported on this device."));
        return status;
    }

    /// <summary>
    /// Set the format to QCAR for the camera images
    /// </summary>
    public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
    {
        if (enabled)
        {
            // Turning on a format that is already registered does not call native code and returns
            // true.
            if (!mCameraImages.ContainsKey(format))
            {
                if (qcarSetFrameFormat((int)format, 1) == 0)
                {
                    Debug.LogError("Failed to set frame format");
                    return false;
                }

                Image cameraImage = new Image();
                cameraImage.PixelFormat = format;
                // The dictionary only holds formats that native code has accepted, and its entries
                // are the Image objects that get filled.
                mCameraImages.Add(format, cameraImage);
                return true;
            }
        }
        else
        {
            // Turning off a format that was never registered is a no-op and returns true.
            if (mCameraImages.ContainsKey(format))
            {
                if (qcarSetFrameFormat((int)format, 0) == 0)
                {
                    Debug.LogError("Failed to set frame format");
                    return false;
                }

                // The entry is only removed after native code has accepted the change, so a
                // failure leaves the dictionary as it was.
                return mCameraImages.Remove(format);
            }
        }
        return true;
    }

    /// <summary>
    /// Get the specified camera image
    /// </summary>
    public Image GetCameraImage(Image.PIXEL_FORMAT format)
    {
        if (mCameraImages.ContainsKey(format))
        {
            Image cameraImage = mCameraImages[format];
            // Returns null until native code has delivered a valid frame in this format.
            if (cameraImage.IsValid())
            {
                return cameraImage;
            }
        }

        return null;
    }

    /// <summary>
    /// Get all valid camera images
    /// </summary>
    public Dictionary<Image.PIXEL_FORMAT, Image> GetAllImages()
    {
        // This returns the live dictionary, so callers can see images that are not yet valid and
        // can change the registrations.
        return mCameraImages;
    }

#endregion // PUBLIC_MEMBER_FUNCTIONS

#region PROPERTIES
    private static CameraDevice mInstance = null;
    
    /// <summary>
    /// This class is a singleton, get the single instance here
    /// </summary>
    public static CameraDevice Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Double-checked locking on the type object. The second null check stops two
                // creations when threads race for the lock.
                lock(typeof(CameraDevice))   // right, we're a singleton
                {
                    if (mInstance == null)   // after waiting possibly first one anyway
                    {
                        mInstance = new CameraDevice();
                    }
                }
            }
            return mInstance;
        }
    }
    
    #endregion // PROPERTIES
    
    
    #region PRIVATE_MEMBERS
    private Dictionary<Image.PIXEL_FORMAT, Image> mCameraImages;
    #endregion // PRIVATE_MEMBERS

    #region PRIVATE_MEMBER_FUNCTIONS
    /// <summary>
    /// Private so that the only way to get an instance is through Instance.
    /// </summary>
    private CameraDevice()
    {
        mCameraImages = new Dictionary<Image.PIXEL_FORMAT, Image>();
    }
    #endregion // PRIVATE_MEMBER_FUNCTIONS
}
