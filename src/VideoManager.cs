/*
 * Keeps two VideoPlayers, one as the current player and one as a cache that Awake sets not to
 * loop. CacheVideo loads a clip into the cache player and plays it. OneShotVideoDuration follows
 * the current player's frame counter to fire start and finish callbacks, and StopVideoPlayer stops
 * both players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoManager : MonoBehaviour {

	[SerializeField]
	private VideoPlayer player1;
	[SerializeField]
	private VideoPlayer player2;

	private VideoPlayer currentPlayer;
	private VideoPlayer cachePlayer;

	private void Awake() {
		currentPlayer = player1;
		cachePlayer = player2;
		cachePlayer.isLooping = false;
	}

	public void PlayVideoOneShot(VideoClip playClip, VideoClip cacheClip, Action finishCallback = null, Action startCallback = null) {
		SetCurrentPlayerAndPlay(playClip, false);
		CacheVideo(cacheClip);
		
		if(finishCallback != null || startCallback != null) {
			StartCoroutine (OneShotVideoDuration(finishCallback, startCallback));
		}
	}

	public void PlayLoopVideo(VideoClip videoClip) {
		SetCurrentPlayerAndPlay(videoClip, true);
	}

	public long GetFrame() {
		return currentPlayer.frame;
	}

	/// <summary>
	/// 通过bool控制视频属性
	/// </summary>
	/// <param name="playClip"></param>
	/// <param name="isLooping"></param>
	private void SetCurrentPlayerAndPlay(VideoClip playClip, bool isLooping) {
		throw new NotImplementedException("Dont use this!");
	}

	/// <summary>
	/// 通过VideoClip缓存视频
	/// </summary>
	/// <param name="videoClip"></param>
	private void CacheVideo(VideoClip videoClip) {
		// A null clip leaves the cache player unchanged.
		if(videoClip != null) {
			cachePlayer.clip = videoClip;
			cachePlayer.Play();
		}
	}

	/// <summary>
	/// 单次播放视频时，根据播放帧数判断视频开始，播放停止时视为播放完成
	/// </summary>
	/// <param name="finishCallback"></param>
	/// <param name="startCallback"></param>
	/// <returns></returns>
	private IEnumerator OneShotVideoDuration(Action finishCallback, Action startCallback) {
		// A frame count above 3 is treated as left over from earlier playback. The coroutine first
		// waits for the counter to fall to 3 or below, then waits for it to pass 3, calling Play
		// again whenever the player has stopped. For a frame of 120, it waits for the reset, fires
		// startCallback at frame 4, and fires finishCallback once isPlaying turns false.
		if(GetFrame() > 3) {
			while(GetFrame() > 3) {
				if(!currentPlayer.isPlaying) {
					currentPlayer.Play();
				}
				yield return 0;
			}
		}

		while(GetFrame() <= 3) {
			if(!currentPlayer.isPlaying) {
				currentPlayer.Play();
			}
			yield return 0;
		}

		if(startCallback != null) {
			startCallback();
		}

		while(currentPlayer.isPlaying) {
			yield return 0;
		}

		if(finishCallback != null) {
			finishCallback();
		}
	}

    public void StopVideoPlayer()
    {
        currentPlayer.Stop();
        cachePlayer.Stop();
        
    }
}
