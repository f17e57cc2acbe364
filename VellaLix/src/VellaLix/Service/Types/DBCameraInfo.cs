/*
 * Plain records for camera setup: auto-switch entries, pan, tilt and zoom presets with a captured
 * image path, and per-camera image parameters. DBCameraParamSettingInfo adds Clone and Equals, so
 * a caller can keep a copy of the settings and later compare the current ones against it field by
 * field to see whether anything changed.
 */
using System;

namespace VellaLix.Service.Types
{
    public class DBCameraAutoSwitchInfo
    {
        public string mCameraLocation;
        public bool mIsPrimaryCamera;
        public string mCameraName;
    }

    public class DBCameraPresetInfo
    {
        public int mCameraPanPos = 0;
        public int mCameraTiltPos = 0;
        public int mCameraZoomPos = 0;
        public string mCurPosImageCapturePath = string.Empty;
        /// <summary>
        /// Declared without override, so a call made through an object reference reaches
        /// object.ToString instead; the image path is not part of the text.
        /// </summary>
        public string ToString()
        {
            return "DBCameraPresetInfo, " +
                "Pan:" + mCameraPanPos +
                ", Tilt: " + mCameraTiltPos +
                ", zoom: " + mCameraZoomPos;
        }
    }

    public class DBCameraParamSettingInfo
    {
        public string mCameraKeyId = string.Empty;

        public int mSaturation = 0;
        public int mChroma = 0;
        public int mBrightness = 0;
        public int mContrast = 0;
        public int mAcutance = 0;
        public bool mFlipVertical = false;

        /// <summary>
        /// Copies every field into a new instance; all fields are value types or immutable strings,
        /// so the copy and the original share no mutable state.
        /// </summary>
        public DBCameraParamSettingInfo Clone()
        {
            DBCameraParamSettingInfo into = new DBCameraParamSettingInfo();
            into.mCameraKeyId = this.mCameraKeyId;
            into.mSaturation = this.mSaturation;
            into.mChroma = this.mChroma;
            into.mBrightness = this.mBrightness;
            into.mContrast = this.mContrast;
            into.mAcutance = this.mAcutance;
            into.mFlipVertical = this.mFlipVertical;
            return into;
        }

        /// <summary>
        /// Compares the key id with string equality and the numbers and flag by value; passing null
        /// throws when config is read. This overload does not replace object.Equals or GetHashCode.
        /// </summary>
        public bool Equals(DBCameraParamSettingInfo config)
        {
            return this.mCameraKeyId == config.mCameraKeyId
                && this.mSaturation.Equals(config.mSaturation)
                && this.mChroma.Equals(config.mChroma)
                && this.mBrightness.Equals(config.mBrightness)
                && this.mContrast.Equals(config.mContrast)
                && this.mAcutance.Equals(config.mAcutance)
                && this.mFlipVertical.Equals(config.mFlipVertical);
        }

        /// <summary>
        /// Joins the key id and parameter values into one "name: value" line.
        /// </summary>
        public override string ToString()
        {
            return "mCameraKeyId: " + this.mCameraKeyId
                + ", mSaturation: " + this.mSaturation
                + ", mChroma: " + this.mChroma
                + ", mBrightness: " + this.mBrightness
                + ", mAcutance: " + this.mAcutance
                + ", mFlipVertical: " + this.mFlipVertical.ToString();
        }
    }
}
