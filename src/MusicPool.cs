/*
 * Holds a single shared cache of parsed scores (MusicXML) and audio clips, reached through the
 * lazily created Instance. Entries are keyed by strings in the documented
 * name_difficulty_instrument form. Each kind lives in its own dictionary capped at maxCount
 * entries, and AddMusic removes one entry before inserting once the cap is reached, destroying the
 * removed AudioClip. Callers should check ContainsKey with the matching MusicType before calling
 * GetMusicXML or GetAudio, since those index the dictionaries directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicPool
{
    private static MusicPool instance;
    private Dictionary<string, MusicXML> musicXMLCollection = new Dictionary<string, MusicXML>();
    private Dictionary<string, MyAudio> clipCollection = new Dictionary<string, MyAudio>();
    /// <summary>
    /// The cap applies to each dictionary separately, so at most two clips and two scores are held
    /// at once.
    /// </summary>
    private int maxCount = 2;       // 为了防止内存过大，所以只保存最近的两次音频

    /// <summary>
    /// 构造函数私有化
    /// </summary>
    private MusicPool()
    {

    }

    /// <summary>
    /// 单例
    /// </summary>
    public static MusicPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MusicPool();
            }
            return instance;
        }
    }

    /// <summary>
    /// 判断曲谱池中是否已经存在某首曲谱
    /// </summary>
    /// <param name="key">曲名_难度_乐器，如："富士山下_1_cornet"</param>
    /// <returns></returns>
    public bool ContainsKey(string key, MusicType type)
    {
        // Any type other than AudioClip is looked up in the score dictionary.
        if (type == MusicType.AudioClip)
        {
            if (!clipCollection.ContainsKey(key))
            {
                return false;
            }
            return true;
        }
        else
        {
            if (!musicXMLCollection.ContainsKey(key))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 添加曲谱
    /// </summary>
    /// <param name="key">曲名_难度_乐器，如："富士山下_1_cornet"</param>
    /// <param name="musicData">待添加的曲谱</param>
    public void AddMusic<T>(string key, T musicData, MusicType type)
    {
        if (type == MusicType.AudioClip)
        {
            // Eviction runs before the key check, so storing into an existing key while the pool
            // is full still removes one entry. That entry may be the same key, which is then added
            // afresh.
            if (clipCollection.Count >= maxCount)
            {
                // 把第一个曲谱删除
                foreach (string tempKey in clipCollection.Keys)
                {
                    // Destroying the clip frees its Unity object before the MyAudio wrapper is
                    // dropped from the pool.
                    UnityEngine.Object.Destroy(clipCollection[tempKey].audioClip);
                    clipCollection.Remove(tempKey);
                    break;
                }
            }
            if (clipCollection.ContainsKey(key))
            {
                // A null clip for an existing key leaves the stored clip unchanged, while a new
                // key is still added with a null clip.
                if (musicData != null)
                {
                    clipCollection[key].audioClip = musicData as AudioClip;
                }
            }
            else
            {
                clipCollection.Add(key, new MyAudio(musicData as AudioClip));
            }
        }
        else
        {
            if (musicXMLCollection.Count >= maxCount)
            {
                // 把第一个曲谱删除
                foreach (string tempKey in musicXMLCollection.Keys)
                {
                    musicXMLCollection.Remove(tempKey);
                    break;
                }
            }
            if (musicXMLCollection.ContainsKey(key))
            {
                musicXMLCollection[key] = musicData as MusicXML;
            }
            else
            {
                musicXMLCollection.Add(key, musicData as MusicXML);
            }
        }
    }

    /// <summary>
    /// 从曲谱池中获取曲谱
    /// </summary>
    /// <param name="key">曲名_难度_乐器，如："富士山下_1_cornet"</param>
    /// <returns></returns>
    public MusicXML GetMusicXML(string key)
    {
        // Throws KeyNotFoundException for an absent key, as the Dictionary indexer does.
        return musicXMLCollection[key];
    }

    /// <summary>
    /// 从曲谱池中获取曲谱
    /// </summary>
    /// <param name="key">曲名_难度_乐器，如："富士山下_1_cornet"</param>
    /// <returns></returns>
    public MyAudio GetAudio(string key)
    {
        return clipCollection[key];
    }
}
