/*
 * Plays named sound files through DirectSound: AddFile maps a name to a path, and each Play call
 * builds a fresh SecondaryBuffer from that path. One-shot buffers from Play and Play2D go into
 * toDispose and currentPlaying, and a 1200 ms timer disposes them after they stop. Looping buffers
 * from PlayLoop go into userDispose and last until Kill or Dispose. Volume, Mute and
 * SetVolumeCurrentlyPlaying share the volume field and push it to live buffers. Unknown names and
 * DirectSound errors are swallowed, so a failed play is silent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using Microsoft.DirectX.DirectSound;

namespace Common.Wrappers
{
	public class SoundManager
	{
		/// <summary>
		/// Set after the user dismisses the initialisation error box, so this instance does not
		/// show it again.
		/// </summary>
		bool errorReported = false;
		/// <summary>
		/// DirectSound volume runs in hundredths of a decibel from -10000 (silent) to 0 (full).
		/// This is the silent end, and PlayLoop also reuses it as the lower pan bound.
		/// </summary>
		const int MUTEVOLUME = -10000;
		/// <summary>
		/// Last volume from the Volume setter, in DirectSound units, which is restored when Mute is
		/// cleared.
		/// </summary>
		int rememberVolume;

		int RememberVolume
		{
			get { return rememberVolume; }
			set { rememberVolume = value; }
		}

		bool mute;
		public bool Mute
		{
			get { return mute; }
			set 
            {   
                mute = value;
                // Muting overwrites volume, so the Volume getter reports -10000 until mute is
                // cleared.
                if (mute)
                {
                    volume = MUTEVOLUME;
                    SetVolumeCurrentlyPlaying(volume);
                }
                else
                {
                    volume = RememberVolume;
                    SetVolumeCurrentlyPlaying(volume);
                }
            }
		}

		Point observerLocation;
		/// <summary>
		/// The observer location (that is, the location of the
		/// current version.
		/// </summary>
		public Point ObserverLocation
		{
			get { return observerLocation; }
			set { observerLocation = value; }
		}

		double scaling2D;
		/// <summary>
		/// The number under which the 2D sound scaling will be
		/// computed.  This is essentially the maximum screen
		/// (or game board, etc.) value.
		/// </summary>
		public double Scaling2D
		{
			get { return scaling2D; }
			set { scaling2D = value; }
		}

		double falloffDistance;
		public double FalloffDistance
		{
			get { return falloffDistance; }
			set { falloffDistance = value; }
		}

		/// <summary>
		/// Durations in seconds, filled lazily by LengthOf, including the fallback of 1 for files
		/// that could not be measured.
		/// </summary>
		Dictionary<string, double> soundLengths;

		Device dSound;
        /// <summary>
        /// Name-to-path map filled by AddFile. Every Play method looks names up here and does
        /// nothing for an unknown name.
        /// </summary>
        Dictionary<string, string> soundFiles;
		BufferDescription bDesc;
        System.Timers.Timer expired;
		/// <summary>
		/// One-shot buffers waiting for the timer to dispose them once they stop playing.
		/// </summary>
		List<SecondaryBuffer> toDispose;
        /// <summary>
        /// Name-tagged entries for the same one-shot buffers, read by IsPlaying and
        /// KillNonRepeating. An entry is removed when the timer disposes its buffer.
        /// </summary>
        List<CurrentPlaying> currentPlaying;
		/// <summary>
		/// Scratch list for one timer tick: buffers disposed inside the loop are removed from
		/// toDispose only afterwards, because removing inside the foreach would throw.
		/// </summary>
		List<SecondaryBuffer> disposed;

		/// <summary>
		/// Looping buffers, which the timer never touches; only Kill and Dispose release them.
		/// </summary>
		List<UserDispose> userDispose;

		void CreateDevice(IntPtr handle)
		{
			try
			{
				dSound = new Device();
				dSound.SetCooperativeLevel(handle, CooperativeLevel.Normal);

				bDesc = new BufferDescription();
				// The Control flags let Pan and Volume be set on buffers later, and GlobalFocus
				// keeps sounds audible when the window loses focus.
				bDesc.ControlPan = true;
				bDesc.ControlVolume = true;
				bDesc.ControlFrequency = true;
				bDesc.ControlEffects = true;
				bDesc.GlobalFocus = true;
			}
			catch (Exception)
			{
				// The box offers only OK, so the first failure sets errorReported. If setup
				// throws, dSound or bDesc may stay unset, and buffer creation then fails inside
				// the catch blocks of the Play methods.
				if (!errorReported && MessageBox.Show("Error initialising sounds.  Sound functionality may be incorrect or absent.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error) == DialogResult.OK)
					errorReported = true;
			}
		}

		void CreateDevice(IntPtr handle, Guid device)
		{
			try
			{
				// Same as the default-device setup, but opens the device with the given GUID, such
				// as one returned by EnumerateDevices.
				dSound = new Device(device);
				dSound.SetCooperativeLevel(handle, CooperativeLevel.Normal);

				bDesc = new BufferDescription();
				bDesc.ControlPan = true;
				bDesc.ControlVolume = true;
				bDesc.ControlFrequency = true;
				bDesc.ControlEffects = true;
				bDesc.GlobalFocus = true;
			}
			catch (Exception)
			{
				if (!errorReported && MessageBox.Show("Error initialising sounds.  Sound functionality may be incorrect or absent.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error) == DialogResult.OK)
					errorReported = true;
			}
		}

		public SoundManager(IntPtr handle)
		{ 
			soundFiles = new Dictionary<string, string>();
			soundLengths = new Dictionary<string, double>();

			// A device failure is caught inside CreateDevice, so the lists and the timer below are
			// still created.
			CreateDevice(handle);

			toDispose = new List<SecondaryBuffer>();
			userDispose = new List<UserDispose>();
			currentPlaying = new List<CurrentPlaying>();
			disposed = new List<SecondaryBuffer>();

			// Cleanup tick every 1200 ms. It starts at once and runs until Dispose stops it.
			expired = new System.Timers.Timer(1200);
			expired.Elapsed += new ElapsedEventHandler(expired_Elapsed);
			expired.Start();
		}

		public SoundManager(IntPtr handle, Guid device)
		{
			soundFiles = new Dictionary<string, string>();
			soundLengths = new Dictionary<string, double>();

			CreateDevice(handle, device);

			toDispose = new List<SecondaryBuffer>();
			userDispose = new List<UserDispose>();
			currentPlaying = new List<CurrentPlaying>();
			disposed = new List<SecondaryBuffer>();

			expired = new System.Timers.Timer(1200);
			expired.Elapsed += new ElapsedEventHandler(expired_Elapsed);
			expired.Start();
		}

		int volume;
		public int Volume
		{
            get { return volume; }
            set 
			{ 
					// Maps a 0..100 user level linearly onto -3000..0 DirectSound units: 100 gives
					// 0, 50 gives -1500 and 0 gives -3000.
					volume = 30 * value - 3000;
					RememberVolume = volume;

					SetVolumeCurrentlyPlaying(volume);
		    }
		}

		void SetVolumeCurrentlyPlaying(int vol)
		{
				// Applies the volume field to every live one-shot and looping buffer, and skips
				// buffers already disposed but still listed.
				foreach (SecondaryBuffer buf in toDispose)
					if (!buf.Disposed)
						buf.Volume = volume;

				foreach (UserDispose buf in userDispose)
					if (!buf.buffer.Disposed)
						buf.buffer.Volume = volume;
		}

		public static Dictionary<string, Guid> EnumerateDevices()
		{
			DevicesCollection dc = new DevicesCollection();
			Dictionary<string, Guid> devices = new Dictionary<string,Guid>();

			dc.Reset();

			// Current is read once before the first MoveNext, and the null check skips an empty
			// position. A repeated Description keeps the first GUID seen.
			do
			  {
				if (dc.Current != null)
				  {
					DeviceInformation info = (DeviceInformation)dc.Current;
					if (! devices.ContainsKey(info.Description))
						devices.Add(info.Description, info.DriverGuid);
				  }
			  } while (dc.MoveNext());
        
			return devices;
		}

		public double LengthOf(string soundName)
		{
			// Each name is measured once and cached. An unknown name or any read failure caches 1
			// second.
			if (!soundLengths.ContainsKey(soundName))
			{
				try
				{
					FileStream fs = new FileStream(soundFiles[soundName], FileMode.Open);

					// The buffer is created only to read the file's sample format, then disposed.
					SecondaryBuffer buffer = new SecondaryBuffer(soundFiles[soundName], bDesc, dSound);

					// Seconds = bytes * 8 / (samples per second * bits per sample) / 2. For
					// example, 352800 bytes at 44100 Hz and 16 bits gives 2822400 / 705600 = 4,
					// halved to 2. The byte count is the whole file, header included.
					soundLengths.Add(soundName, (((double)fs.Length * 8) / (((double)buffer.Format.SamplesPerSecond * (double)buffer.Format.BitsPerSample))) / 2);

					buffer.Dispose();

					fs.Close();
					fs.Dispose();
				}
				catch (Exception)
				{
					soundLengths.Add(soundName, 1);
				}
			}

			return soundLengths[soundName];
		}

		void expired_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				foreach (SecondaryBuffer buffer in toDispose)
				{
					try
					{
						// A buffer whose status read throws stays in toDispose for a later tick.
						// Only the first currentPlaying entry for a stopped buffer is removed, and
						// each Play adds exactly one.
						if (!buffer.Status.Playing)
						{
							disposed.Add(buffer);
							for (int i = 0; i < currentPlaying.Count; i++)
							{
								if (buffer == currentPlaying[i].buffer)
								{
									currentPlaying.RemoveAt(i);
									break;
								}
							}

							buffer.Dispose();
						}
					}
					catch (Exception) { }
				}
			}
			catch (Exception) { }

			try
			{
				foreach (SecondaryBuffer buffer in disposed)
					toDispose.Remove(buffer);
			}
			catch (Exception) { }

			disposed.Clear();
		}

		public void AddFile(string name, string file)
		{
			// Dictionary.Add throws ArgumentException for a name already added, and names compare
			// case-sensitively.
			soundFiles.Add(name, file);
		}

		public void Play(string name)
		{
			string f = "";
			bool sound = false;

			try
			{
				f = soundFiles[name];
			}
			catch (Exception)
			{
				// Here sound being true means the name was not found, and nothing plays.
				sound = true;
			}

			if (!sound)
			{
				try
				{
					SecondaryBuffer buffer = new SecondaryBuffer(f, bDesc, dSound);

					// Registered before playing so the timer can dispose it, which happens only
					// once its status reports that it stopped.
					toDispose.Add(buffer);

					CurrentPlaying cp;
					cp.buffer = buffer;
					cp.name = name;
					currentPlaying.Add(cp);

					// New one-shots take the current Volume, so while muted they start silent.
					buffer.Volume = Volume;
					buffer.Play(0, BufferPlayFlags.Default);
				}
				catch (Exception) { }
			}
		}

		public void Play2D(string name, SoundLocation sl)
		{
			string f = "";
			bool sound = false;

			try
			{
				f = soundFiles[name];
			}
			catch (Exception)
			{
				sound = true;
			}

			if (!sound)
			{
				try
				{
					SecondaryBuffer buffer = new SecondaryBuffer(f, bDesc, dSound);

					toDispose.Add(buffer);

					CurrentPlaying cp;
					cp.buffer = buffer;
					cp.name = name;
					currentPlaying.Add(cp);


					// Recovers the user's 0..100 level as a fraction from the stored DirectSound
					// volume: a Volume of -1500 gives (1500 / 30) / 100 = 0.5.
					double volFactor = ((Volume + 3000) / 30d) / 100;

					// sl.volume is mapped like the Volume setter and then scaled. With sl.volume
					// 50 and a factor of 0.5, (1500 - 3000) * 0.5 = -750, and sl.volume 100 gives
					// 0 for any factor.
					int tVol = (int)((30 * (double)sl.volume - 3000) * volFactor);

					buffer.Volume = tVol;
					buffer.Pan = (int)sl.pan;
					buffer.Play(0, BufferPlayFlags.Default);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Looping buffers are tracked by name in userDispose only and never enter currentPlaying,
		/// so IsPlaying and KillNonRepeating do not see them.
		/// </summary>
		public void PlayLoop(string name)
		{
			string f = "";
			bool error = true;

			try
			{
				f = soundFiles[name];
				error = false;
			}
			catch (Exception) { }

			if (!error)
			{
				try
				{
					SecondaryBuffer buffer = new SecondaryBuffer(f, bDesc, dSound);

					UserDispose dude;
					dude.buffer = buffer;
					dude.name = name;

					userDispose.Add(dude);

					buffer.Volume = Volume;
					buffer.Play(0, BufferPlayFlags.Looping);
				}
				catch (Exception) { }
			}
		}

		public void PlayLoop(string name, int pan)
		{
			string f = "";
			bool error = true;

			try
			{
				f = soundFiles[name];
				error = false;
			}
			catch (Exception) { }

			if (!error)
			{
				try
				{
					SecondaryBuffer buffer = new SecondaryBuffer(f, bDesc, dSound);

					// Pan is clamped to DirectSound's -10000 (full left) to 10000 (full right);
					// for example, 15000 becomes 10000.
					buffer.Pan = System.Math.Min(System.Math.Max(MUTEVOLUME, pan), 10000);

					UserDispose dude;
					dude.buffer = buffer;
					dude.name = name;

					userDispose.Add(dude);

					buffer.Volume = Volume;
					buffer.Play(0, BufferPlayFlags.Looping);
				}
				catch (Exception) { }
			}
		}

		public void Kill(string name)
		{
			// Stops and disposes only the first looping buffer with this name, so each extra loop
			// started under the same name needs its own call.
			for (int i = 0; i < userDispose.Count; i++)
			{
				UserDispose ud = userDispose[i];
				if (ud.name == name)
				{
					userDispose.RemoveAt(i);
					ud.buffer.Stop();
					ud.buffer.Dispose();

					break;
				}
			}
		}

		public void KillNonRepeating(string name)
		{
			// Stops every one-shot with this name but leaves it listed. The next timer tick sees
			// that it is not playing and disposes it.
			for (int i = 0; i < currentPlaying.Count; i++)
			{
				if (currentPlaying[i].name == name)
				{
					currentPlaying[i].buffer.Stop();
				}
			}
		}

		public bool IsPlaying(string name)
		{
			bool playing = false;

			// True if any tracked one-shot with this name is still playing.
			foreach (CurrentPlaying cp in currentPlaying)
				if (name == cp.name)
				{
					if (cp.buffer.Status.Playing)
					{
						playing = true;
						break;
					}
				}

			return playing;
		}

		public void Dispose()
		{
			// Stopping the timer first means no later tick walks the lists while they are being
			// emptied.
			expired.Stop();

			while (0 < toDispose.Count)
			{
				try
				{
					toDispose[0].Dispose();
				}
				catch (Exception) { }
				finally
				{
					// Removal sits in finally, so a buffer whose Dispose throws is still dropped
					// and the loop keeps advancing.
					toDispose.RemoveAt(0);
				}
			}
			while (0 < userDispose.Count)
			{
				try
				{
					userDispose[0].buffer.Dispose();
				}
				catch (Exception) { }
				finally
				{
					userDispose.RemoveAt(0);
				}
			}

			expired.Close();
		}
    }
}
