// Stand-in for the Moments GIF recorder (absent): on the camera it keeps the last seconds of blank
// frames in a ring buffer, one frame per capture tick of unscaled time, and hands them out to the
// replay code.
using System.Collections.Generic;
using UnityEngine;

namespace Moments
{
	public sealed class Recorder : MonoBehaviour
	{
		Queue<RenderTexture> _frames = new Queue<RenderTexture>();
		int _width = 320;
		int _height = 200;
		int _framesPerSecond = 15;
		int _maxFrames = 45;
		float _time;

		bool _recording;

		public void Setup(bool autoAspect, int width, int height, int fps, float bufferSize, int repeat, int quality)
		{
			_width = width;
			_height = autoAspect ? Mathf.RoundToInt(width * (float)Screen.height / Screen.width) : height;
			_framesPerSecond = Mathf.Max(1, fps);
			_maxFrames = Mathf.Max(1, Mathf.RoundToInt(bufferSize * _framesPerSecond));
			_frames.Clear();
			_recording = false;
		}

		public void Record() { _recording = true; }
		public void Pause() { _recording = false; }

		/// <summary>The frames buffered so far, oldest first; recording goes on into a new buffer.</summary>
		public Queue<RenderTexture> TakeFrames()
		{
			Queue<RenderTexture> frames = _frames;
			_frames = new Queue<RenderTexture>();
			return frames;
		}

		/// <summary>A frame as a texture of its size (blank, as every frame here is).</summary>
		public Texture2D ReadFrame(RenderTexture frame)
		{
			return new Texture2D(frame.width, frame.height);
		}

		void Update()
		{
			if (!_recording) return;
			_time += Time.unscaledDeltaTime;
			float tick = 1f / _framesPerSecond;
			while (_time >= tick)
			{
				_time -= tick;
				_frames.Enqueue(new RenderTexture { width = _width, height = _height });
				while (_frames.Count > _maxFrames) _frames.Dequeue();
			}
		}
	}
}
