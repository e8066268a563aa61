/*
 * Holds test switches for choosing a chapter directly: SaveSelectedChapter stores a chosen chapter
 * only if it lies between 1 and DataConfig.CHAPTER_COUNT, otherwise it clears the selection.
 */
using FairyGUI;
using UnityEngine;

namespace HitBall
{
	public class GameTest
	{
		public static bool isEnabled;

		public static bool isSelectedChapter;
		public static int selectedChapterId;

		#region methods

		/// <summary>
		/// An invalid id resets both fields whatever isSel is, for example id 0 leaves
		/// isSelectedChapter false and selectedChapterId 0.
		/// </summary>
		public static void SaveSelectedChapter(bool isSel, int chapterId)
		{
			if (IsValidChapterId(chapterId))
			{
				selectedChapterId = chapterId;
				isSelectedChapter = isSel;
			}
			else
			{
				isSelectedChapter = false;
				selectedChapterId = 0;
			}
		}

		#endregion

		#region utils

		public static bool IsValidChapterId(int id)
		{
			return id > 0 && id <= DataConfig.CHAPTER_COUNT;
		}

		#endregion
	}
}
