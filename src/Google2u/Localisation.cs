/*
 * Holds a fixed table of interface strings in three languages, built once inside a lazily created
 * singleton. Each LocalisationRow keeps one trimmed text per language and returns it by column
 * index or by column name. Localisation fills Rows in its constructor in the same order as rowIds
 * and rowNames. Every lookup turns a rowIds value, or its name, into a position in Rows, so the
 * three lists must stay aligned.
 */
using Google2u;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Google2u
{
	[System.Serializable]
	public class LocalisationRow : IGoogle2uRow
	{
		public string _English;
		public string _ChineseSimplified;
		public string _ChineseTraditional;
		
		/// <summary>
		/// The ID argument is not stored, so a row is identified only by its position in Rows. All
		/// three texts are trimmed of leading and trailing whitespace.
		/// </summary>
		public LocalisationRow(string __ID,  string __English,  string __ChineseSimplified,  string __ChineseTraditional)
		{
		
			this._English = __English.Trim();
			this._ChineseSimplified = __ChineseSimplified.Trim();
			this._ChineseTraditional = __ChineseTraditional.Trim();

		}

        public int Length {
            get
            {
                // Matches the three cases handled by GetStringDataByIndex: 0 is English, 1 is
                // ChineseSimplified and 2 is ChineseTraditional.
                return 3;
            }
        }

        public string this[int i]
        {
            get
            {
                return GetStringDataByIndex(i);
            }
        }

        public string GetStringDataByIndex(int index)
        {

            // Any index outside 0 to 2 falls through the switch and returns an empty string.
            string returnString=string.Empty;
                
            switch (index) {
            case 0:
                returnString = _English.ToString();
                break;
            case 1:
                returnString = _ChineseSimplified.ToString();
                break;

            case 2:
                returnString = _ChineseTraditional.ToString();
                break;
            }

            return returnString;
        }

        public string GetStringData(string colID)
        {

            string returnString = string.Empty;
                
            // Column names are matched exactly and case-sensitively, and an unknown name returns
            // an empty string.
            switch (colID) {
            case "English":
                returnString = _English.ToString();
                break;
            case "ChineseSimplified":
                returnString = _ChineseSimplified.ToString();
                break;

            case "ChineseTraditional":
                returnString = _ChineseTraditional.ToString();
                break;
            }

            return returnString;
        }

        public override string ToString()
        {

            string returnString = string.Empty;
            // Builds text such as "{English : Start} {ChineseSimplified : ...} {ChineseTraditional
            // : ...} ", which ends with a space.
            returnString += "{English : " + _English.ToString()+ "} ";

            returnString += "{ChineseSimplified : " + _ChineseSimplified.ToString()+ "} ";

            returnString += "{ChineseTraditional : " + _ChineseTraditional.ToString()+ "} ";

            return returnString;
        }
	}

	public sealed class Localisation : IGoogle2uDB
	{
		/// <summary>
		/// Lists the row names in the same order as rowIds and as the rows added in the
		/// constructor.
		/// </summary>
		public string[] rowNames = {
			"SplashStart",
			"CreditsTitle",
			"CreditsBody",
			"ShopDescription",
			"ShopButton",
			"Tutorial1",
			"Tutorial2",
			"CheckpointDescription",
			"CheckpointVideo",
			"EndingMessage",
			"PermissionsTitle",
			"PermisssionsDescription"
		};

		/// <summary>
		/// Each member's numeric value is its position in Rows. For example, ShopButton is 4, so
		/// GetRow(rowIds.ShopButton) returns Rows[4], the fifth row added.
		/// </summary>
		public enum rowIds
		{
			SplashStart,
			CreditsTitle,
			CreditsBody,
			ShopDescription,
			ShopButton,
			Tutorial1,
			Tutorial2,
			CheckpointDescription,
			CheckpointVideo,
			EndingMessage,
			PermissionsTitle,
			PermisssionsDescription
		};
		
		public List<LocalisationRow> Rows = new List<LocalisationRow> ();
		
		#region Singleton pattern implementation (thread-safe)
		class NestedLocalisation
		{
			/// <summary>
			/// An explicit static constructor stops the runtime from initialising instance early,
			/// so the Localisation is built on first access to Instance. The runtime also runs that
			/// initialisation only once across threads.
			/// </summary>
			static NestedLocalisation() { }
			internal static readonly Localisation instance = new Localisation();
		}

		Localisation()
		{
			Rows.Add(new LocalisationRow( "SplashStart", "Start", "开始游戏", "開始遊戲"));
			Rows.Add(new LocalisationRow( "CreditsTitle", "CREDITS", "制作人员", "製作人員"));
			Rows.Add(new LocalisationRow( "CreditsBody", "ALEX MORROW\nSAM PELLING\nROBIN HALE\nCASEY-LEE WARD\n\nMUSIC\nTAYLOR BRENT\n\nPR\nJORDAN PIKE\n\nSPECIAL THANKS\nSAMPLE STUDIO\nMORGAN QUILL", "ALEX MORROW\nSAM PELLING\nROBIN HALE\nCASEY-LEE WARD\n\n音乐\nTAYLOR BRENT\n\nPR\nJORDAN PIKE\n\n特别感谢\nSAMPLE STUDIO\nMORGAN QUILL", "ALEX MORROW\nSAM PELLING\nROBIN HALE\nCASEY-LEE WARD\n\n音樂\nTAYLOR BRENT\n\nPR\nJORDAN PIKE\n\n特別感謝\nSAMPLE STUDIO\nMORGAN QUILL"));
			Rows.Add(new LocalisationRow( "ShopDescription", "Purchase the premium version of the game to remove all adverts and automatically unlock checkpoints as you reach them!", "购买付费版游戏来移除全部广告，并在到达新存档点时自动解锁。", "購買付費版遊戲來移除全部廣告，並在到達新存檔點時自動解鎖。"));
			Rows.Add(new LocalisationRow( "ShopButton", "Purchase Premium", "购买付费版", "購買付費版"));
			// The Chinese texts here contain a literal backslash followed by n, not a newline,
			// whereas CreditsBody uses real newline characters.
			Rows.Add(new LocalisationRow( "Tutorial1", "Hold to swing", "按住\\n开始回转", "按住\\n開始回轉"));
			Rows.Add(new LocalisationRow( "Tutorial2", "Release to go", "松开\\n就会飞出", "鬆開\\n就會飛出"));
			Rows.Add(new LocalisationRow( "CheckpointDescription", "Save progress?", "保存进度吗？", "保存進度嗎？"));
			Rows.Add(new LocalisationRow( "CheckpointVideo", "Free", "免费", "免費"));
			Rows.Add(new LocalisationRow( "EndingMessage", "Thanks for playing!", "感谢您的游玩！", "感謝您的遊玩！"));
			Rows.Add(new LocalisationRow( "PermissionsTitle", "Permissions Required", "需要部分权限", "需要部分權限"));
			Rows.Add(new LocalisationRow( "PermisssionsDescription", "Swing King needs you to enable the following permissions to receive targeted reward videos.", "转转猴王需要您同意以下权限，以便获取定制化视频。", "轉轉猴王需要您同意以下權限，以便獲取定制化視頻。"));
		}

		
		public static Localisation Instance
		{
			get
			{
				return NestedLocalisation.instance;
			}
		}
		
		#endregion

		public IGoogle2uRow GetGenRow(string in_RowString)
		{
			IGoogle2uRow returnValue = null;
			try
			{
				// Enum.Parse matches names case-sensitively and also accepts numeric strings, so
				// "4" selects Rows[4]. An unknown name throws ArgumentException, which is logged
				// and leaves the result null.
				returnValue = Rows[(int)System.Enum.Parse (typeof(rowIds), in_RowString)];
			}
			catch(ArgumentException)
			{
				Debug.LogError( in_RowString + " is not a member of the rowIds enumeration.");
			}
			return returnValue;
		}

		public IGoogle2uRow GetGenRow(rowIds in_RowID)
		{
			IGoogle2uRow returnValue = null;
			try
			{
				returnValue = Rows[(int)in_RowID];
			}
			catch(KeyNotFoundException e)
			{
				Debug.LogError( in_RowID + " not found: " + e.Message);
			}
			return returnValue;
		}

		public LocalisationRow GetRow(rowIds in_RowID)
		{
			LocalisationRow returnValue = null;
			try
			{
				returnValue = Rows[(int)in_RowID];
			}
			catch(KeyNotFoundException e)
			{
				Debug.LogError( in_RowID + " not found: " + e.Message);
			}
			return returnValue;
		}

		public LocalisationRow GetRow(string in_RowString)
		{
			LocalisationRow returnValue = null;
			try
			{
				// Parses the same way as GetGenRow(string) but returns the concrete row type,
				// giving null for an unrecognised name.
				returnValue = Rows[(int)System.Enum.Parse (typeof(rowIds), in_RowString)];
			}
			catch(ArgumentException)
			{
				Debug.LogError( in_RowString + " is not a member of the rowIds enumeration.");
			}
			return returnValue;
		}
	}
}
