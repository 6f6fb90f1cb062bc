using Android.Media;
using Java.Lang;
using Net.Ypresto.Androidtranscoder.Format;
using System;

namespace JalteNia.Droid.MP4TranscoderStretegies
{
    public class ForCustomFormat : Java.Lang.Object, IMediaFormatStrategy
    {
        /// <summary>
        /// -1 means keep the input as is; if either audio value is -1, audio is not re-encoded.
        /// </summary>
        public static int AUDIO_BITRATE_AS_IS = -1;
        public static int AUDIO_CHANNELS_AS_IS = -1;

        private static string TAG = "CustomFormatStrategy";
        private static int DEFAULT_VIDEO_BITRATE = 800000;
        private int mVideoBitrate;
        private int mAudioBitrate;
        private int mAudioChannels;
		private int longerLength;
        private int shorterLength;

        public ForCustomFormat(int longerLength, int shorterLength)
        {
            this.longerLength = longerLength;
            this.shorterLength = shorterLength;
            mVideoBitrate = DEFAULT_VIDEO_BITRATE;
            mAudioBitrate = AUDIO_BITRATE_AS_IS;
            mAudioChannels = AUDIO_CHANNELS_AS_IS;
        }

        public ForCustomFormat(int longerLength, int shorterLength, int videoBitrate)
        {
            this.longerLength = longerLength;
            this.shorterLength = shorterLength;
            mVideoBitrate = videoBitrate;
            mAudioBitrate = AUDIO_BITRATE_AS_IS;
            mAudioChannels = AUDIO_CHANNELS_AS_IS;
        }

        public ForCustomFormat(int longerLength,int shorterLength, int videoBitrate, int audioBitrate, int audioChannels)
        {
            this.longerLength = longerLength;
            this.shorterLength = shorterLength;
            mVideoBitrate = videoBitrate;
            mAudioBitrate = audioBitrate;
            mAudioChannels = audioChannels;
        }

        public MediaFormat CreateAudioOutputFormat(MediaFormat inputFormat)
        {
            // Null tells the transcoder to keep the audio track unchanged.
            if (mAudioBitrate == AUDIO_BITRATE_AS_IS || mAudioChannels == AUDIO_CHANNELS_AS_IS)
            {
                return null;
            }
            MediaFormat format = MediaFormat.CreateAudioFormat("audio/mp4a-latm", inputFormat.GetInteger(MediaFormat.KeySampleRate), mAudioChannels);
            format.SetInteger(MediaFormat.KeyAacProfile, (int)MediaCodecProfileType.Aacobjectlc);
            format.SetInteger(MediaFormat.KeyBitRate, mAudioBitrate);
            return format;
        }

        public MediaFormat CreateVideoOutputFormat(MediaFormat inputFormat)
        {
            int width = inputFormat.GetInteger(MediaFormat.KeyWidth);
            int height = inputFormat.GetInteger(MediaFormat.KeyHeight);
            int longer;int shorter;int outWidth;int outHeight;
            // Targets follow orientation: longerLength goes to whichever input side is longer.
            if (width >= height)
            { longer = width;shorter = height;outWidth = longerLength;outHeight = shorterLength; }
            else
            { shorter = width; longer = height; outWidth = shorterLength; outHeight = longerLength; }

            // Non-16:9 input keeps its aspect ratio by deriving height from width, e.g. 640x480
            // with longerLength 1280 gives 1280 / 1.333 = 960.
            if ((longer * 9) != (shorter * 16))
            {
                double d = (double)width / height;
                outHeight = Convert.ToInt32(outWidth / d);
            }

            // Input whose shorter side is already within shorterLength is not resized; null keeps
            // the video track as is.
            if (shorter <= shorterLength)
                return null;

            MediaFormat format = MediaFormat.CreateVideoFormat("video/avc", outWidth, outHeight);
            format.SetInteger(MediaFormat.KeyBitRate, mVideoBitrate);
            // 30 fps with a keyframe every 3 seconds; the encoder takes its input frames from a
            // Surface.
            format.SetInteger(MediaFormat.KeyFrameRate, 30);
            format.SetInteger(MediaFormat.KeyIFrameInterval, 3);
            format.SetInteger(MediaFormat.KeyColorFormat, (int)MediaCodecCapabilities.Formatsurface);
            return format;
        }
    }
}
