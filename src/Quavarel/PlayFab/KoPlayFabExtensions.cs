/*
 * Flattens a CloudScript result's log entries into text, one "Level: Message" line each, and
 * returns an empty string for a null result.
 */
using System.Text;
using PlayFab.ClientModels;

namespace Quavarel.PlayFab
{
    public static class KoPlayFabExtensions
    {
		public static string GetEncodedLog (this ExecuteCloudScriptResult scriptResult)
		{
			StringBuilder builder = new StringBuilder();

			if(scriptResult != null)
			{
                for(int i = 0; i < scriptResult.Logs.Count; i++)
                {
					builder.AppendFormat("{0}: {1}\n", scriptResult.Logs[i].Level, scriptResult.Logs[i].Message);
                }
			}

			return builder.ToString();
		}
    }
}
