using System.Media;

namespace DataClass.PlayMp3
{
    /// <summary>
    /// The file to play; SoundPlayer needs no alias or owner, so those arguments are not kept.
    /// </summary>
    public class AudioModel
    {
        public AudioModel(string filePath, string alias, object owner)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
    }

    /// <summary>
    /// Plays a WAV file once, or looping, without blocking the caller.
    /// </summary>
    public class AudioPlay
    {
        private readonly AudioModel model;
        private SoundPlayer player;

        public AudioPlay(AudioModel model)
        {
            this.model = model;
        }

        public bool IsSingleLoop { get; set; }

        public void Open()
        {
            player = new SoundPlayer(model.FilePath);
            player.Load();
        }

        public void Play()
        {
            if (IsSingleLoop)
                player.PlayLooping();
            else
                player.Play();
        }
    }
}
