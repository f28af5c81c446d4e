using System;
using System.IO;
using System.Threading;

namespace Program.Tests
{
    /// <summary>
    /// WAV data made by the test, and the file that tests/alsa-file.conf sends the sound device to.
    /// </summary>
    public static class Sound
    {
        public const string Output = "/tmp/program-tests-alsa.raw";

        public static byte[] Wav(int hz)
        {
            const int rate = 8000;
            short[] samples = new short[rate * 3];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (short)(8000 * Math.Sin(2 * Math.PI * hz * i / rate));
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2); w.Write("WAVE".ToCharArray());
            w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
            foreach (short s in samples) w.Write(s);
            return ms.ToArray();
        }

        /// <summary>True when the sound device received data while the action ran.</summary>
        public static bool Played(Action action)
        {
            File.Delete(Output);
            action();
            for (int i = 0; i < 50; i++)
            {
                if (File.Exists(Output) && new FileInfo(Output).Length > 0) return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }
}
