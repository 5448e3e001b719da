/*
 * Builds the set of music cues from music.txt files across content folders, loads each cue's .ogg
 * stream, and plays, fades and stops cues by name. LoadAssets first parses every folder's list,
 * letting later folders redefine a cue name case-insensitively, then resolves each file path.
 * PlayMusic fades out every cue before restarting the requested one. Update has to be called
 * repeatedly to drive the fades, using the music volume from the options.
 */
using System.Collections.Generic;
using System.IO;

namespace bounty1
{
	public static class MusicManager
	{
		const string MUSICFILE = "music.txt";
		const string MUSICFOLDER = "music";
		const string MUSICEXTENSION = ".ogg";
		
		static MusicCue[] musicCues;
		
		public static void LoadAssets(string[] contentFolders)
		{
			List<MusicCue> tmpCues = ParseMusicCues(contentFolders);
			
			musicCues = LoadMusics(tmpCues, contentFolders);
		}
		
		static MusicCue[] LoadMusics(List<MusicCue> tmpCues, string[] contentFolders)
		{
			// Iterating backwards lets failed cues be removed with RemoveAt without skipping the
			// next one.
			for (int i = tmpCues.Count - 1; i >= 0; i--)
			{
				string fullpath = string.Empty;
				
				// The loop keeps the last folder where the file exists, so later folders override
				// earlier ones. If no folder has the file, Initialize gets an empty path.
				for (int j = 0; j < contentFolders.Length; j++)
				{
					string attempt = Helpers.ContentPath(new string[] { contentFolders[j], MUSICFOLDER, tmpCues[i].Filename + MUSICEXTENSION });
					
					if (File.Exists(attempt))
					{
						fullpath = attempt;
					}
				}
				
				if (tmpCues[i].Initialize(fullpath))
				{
					Helpers.WriteLog(string.Format("MusicManager: loaded \"{0}\" {1}", tmpCues[i].Name, fullpath));
				}
				else
				{
					Helpers.WriteLogError(string.Format("*** MusicManager: couldn't load music: \"{0}\"  {1}  {2}", tmpCues[i].Name, tmpCues[i].Filename + MUSICEXTENSION, fullpath));
					
					tmpCues.RemoveAt(i);
				}
			}
			
			return tmpCues.ToArray();
		}
		
		static List<MusicCue> ParseMusicCue(string fullpath, List<MusicCue> baseList)
		{
			string textContents = Helpers.GetFileContents(fullpath);
			string[] keyPool, valuePool;
			
			// When GetKeyValues fails, the list passes through unchanged and the next folder still
			// gets parsed.
			if (!Helpers.GetKeyValues(textContents, out keyPool, out valuePool))
			{
				Helpers.WriteLog(string.Format("*** MusicManager: couldn't find music text file: {0}", fullpath));
				return baseList;
			}
			
			for (int i = 0; i < keyPool.Length; i++)
			{
				string cueName = keyPool[i];
				int prevind = baseList.FindIndex(c => string.Compare(c.Name, cueName, true) == 0);
				
				if (prevind >= 0)
				{
					// Replacing in place keeps the cue's original list position while taking the
					// later folder's filename.
					baseList[prevind] = new MusicCue(keyPool[i], valuePool[i]);
				}
				else
				{
					baseList.Add(new MusicCue(keyPool[i], valuePool[i]));
				}
			}
			
			return baseList;
		}
		
		static List<MusicCue> ParseMusicCues(string[] contentFolders)
		{
			List<MusicCue> newCuesList = new List<MusicCue>();
			
			for (int i = 0; i < contentFolders.Length; i++)
			{
				newCuesList = ParseMusicCue(Helpers.ContentPath(new string[] { contentFolders[i], MUSICFILE }), newCuesList);
			}
			
			return newCuesList;
		}
		
		public static void PlayMusic(string musicName)
		{
			if (musicCues == null || musicCues.Length <= 0)
				return;

			int index = GetMusicIndex(musicName);
			if (index < 0)
			{
				Helpers.WriteLogError(string.Format("*** Audiomanager: PlayMusic: cue \"{0}\" not found.", musicName));
				return;
			}
			
			// All cues fade first, and then Play resets the chosen cue to active at full level.
			// Requesting the track that is already playing therefore restarts it from the
			// beginning.
			StopAllMusic();
			
			musicCues[index].Play();
		}
		
		public static void Update(int elapsedTime)
		{
			if (musicCues == null)
				return;
			if (musicCues.Length <= 0)
				return;
			
			for (int i = 0; i < musicCues.Length; i++)
			{
				musicCues[i].Update(elapsedTime, Globals.optionsData.musicVolume);
			}
		}
		
		public static void KillAllMusic()
		{
			if (musicCues == null || musicCues.Length <= 0)
				return;
			
			for (int i = 0; i < musicCues.Length; i++)
			{
				musicCues[i].Kill();
			}
		}
		
		public static void StopAllMusic()
		{
			if (musicCues == null || musicCues.Length <= 0)
				return;
			
			for (int i = 0; i < musicCues.Length; i++)
			{
				musicCues[i].Fadeout();
			}
		}
		
		private static int GetMusicIndex(string musicName)
		{
			if (musicCues == null || musicCues.Length <= 0)
				return -1;
			
			for (int i = 0; i < musicCues.Length; i++)
			{
				if (string.Compare(musicName, musicCues[i].Name, true) == 0)
				{
					return i;
				}
			}
			
			return -1;
		}
	}
}
