/*
 * Holds one audio entry's settings: its type, path, source, loop flag and volume (default 1.0).
 * The constructor assigns all five fields.
 */
using UnityEngine;

namespace HitBall
{
    //音频信息单元
    public class AudioInfo
    {
        public AudioType type;  //音频类型
        public string url = ""; //路径
        public AudioSource audio;   //音频源
        public bool loop;   //是否循环
        public float volume=1.0f; //音量
        public AudioInfo(AudioType _type, string _url, AudioSource _audioRes, bool _loop, float _vol)
        {
            type = _type;
            url = _url;
            audio = _audioRes;
            loop = _loop;
            volume = _vol;
        }
    }
}
