/*
 * Reads the newest microphone samples each frame from a looping recording clip and keeps a
 * smoothed volume level, which GetMicrophoneVolume returns; GetAnalyzedMIDINote converts
 * latestPitch from Hz to a MIDI note number. While the component is enabled the screen is kept
 * awake.
 */
using UnityEngine;
using System;


public class MicAnalyzer : MonoBehaviour {
	private int sampleRate = 44100;//!<录音采样率
	private int scratchSec = 1;//!<录波时间
	private int scratchSize;//!<录音总采样数
	private int thisBlockSize;//!<本次采样长度
	private AudioClip recordClip;//!<录音片段
	private int lastPos;//!<上次录波位置
	private int currentPos;//!<本次录波位置
	private int channels;//!<录制音节数
	private float[] samples;//!<录波缓存

	private float latestPitch = 0.0001f;//!<当前音高，以Hz为单位
	private float volume;//!<当前响度

	public float GetAnalyzedMIDINote() {
		// Uses note = 69 + 12 * log2(f / 440), so 440 Hz gives 69 and 880 Hz gives 81.
		return 12.0f * Mathf.Log(latestPitch / 440f) / Mathf.Log(2f) + 69f;
	}

	void Reset() {
		lastPos = 0;
		currentPos = 0;
	}

	void Awake(){  
		sampleRate = AudioSettings.outputSampleRate;
		scratchSize = sampleRate*scratchSec;
		Reset();
	}

	void OnEnable() {
		Reset();
		Microphone.End(null);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Update() {
		if (!Microphone.IsRecording(null))
			return;

		// Get the current microphone position and the 
		// number of samples since the last update.

		currentPos = Microphone.GetPosition(null);
		samples = null;
		if (currentPos > lastPos) {
			thisBlockSize = (currentPos - lastPos);
			samples = new float[thisBlockSize*channels];
			recordClip.GetData(samples, lastPos*channels);
		}
		else if (currentPos < lastPos) {
			// The write position wrapped past the end of the clip: e.g. scratchSize 44100, lastPos
			// 44000 and currentPos 100 give a 200-sample block, read as 100 samples from the end
			// and 100 from the start.
			thisBlockSize = (currentPos + scratchSize - lastPos);
			samples = new float[thisBlockSize*channels];		
			if (currentPos == 0) {
				recordClip.GetData(samples, lastPos*channels);
			} else {
				float[] head = new float[(scratchSize - lastPos)*channels];
				recordClip.GetData(head, lastPos*channels);
				float[] tail = new float[currentPos*channels];
				recordClip.GetData(tail, 0);
				head.CopyTo(samples, 0);
				tail.CopyTo(samples, head.Length);
			}
		}
		else {
			thisBlockSize = 0;
		}
		lastPos = currentPos;

		if (thisBlockSize != 0) {
			float[] highest = new float[2];
			if (highest[0] > 0)
				latestPitch = highest[0];

			// Get the average volume.
			float avgMag = 0;
			for (int n = 0; n < samples.Length; n++) {
				avgMag += samples[n]*samples[n];
			}	
			// Root mean square of the block, then blended 10% into the running volume.
			avgMag = (float)Math.Sqrt(avgMag*1.0/samples.Length);
			float smoothing = 0.1f;
			volume = volume * (1 - smoothing)  + smoothing * avgMag;
		}
	}

	void OnDisable() {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	public float GetMicrophoneVolume() {
		return volume;
	}
}
