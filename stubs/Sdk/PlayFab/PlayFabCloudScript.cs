// Stand-in for the title's PlayFab cloud script: the functions the game calls, run against the local cloud.
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using Record = PlayFab.PlayFabStandIn.Record;
using User = PlayFab.PlayFabStandIn.User;

namespace PlayFab
{
    internal static class PlayFabCloudScript
    {
        private const string SCORE_STATISTIC = "Score";
        private const string ROLE_KEY = "Role";

        /// <summary>
        /// Returns the function's result object; an unknown function sets the result's Error, as the service does.
        /// </summary>
        internal static JObject Run(User caller, string functionName, JObject parameter, ExecuteCloudScriptResult result)
        {
            switch (functionName)
            {
                case "SubmitLeaderboardScore":
                    return SubmitLeaderboardScore(caller, parameter);
                case "GetUserRole":
                    Log(result, "Role: " + Role(caller));
                    return new JObject { ["role"] = Role(caller) };
                case "PromoteUserRole":
                    return PromoteUserRole(caller, parameter, result);
            }
            result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + functionName + " was found to execute" };
            return null;
        }

        /// <summary>
        /// Keeps the player's best score in the "Score" statistic that the leaderboards read.
        /// </summary>
        private static JObject SubmitLeaderboardScore(User caller, JObject parameter)
        {
            JToken score = parameter["score"];
            if (score == null || score.Type != JTokenType.Integer)
            {
                return Outcome(false, "Missing score");
            }
            int best;
            if (!caller.Statistics.TryGetValue(SCORE_STATISTIC, out best) || (int)score > best)
            {
                caller.Statistics[SCORE_STATISTIC] = (int)score;
            }
            return Outcome(true, null);
        }

        /// <summary>
        /// A caller may give another player a role below its own, if that player's role is below it too.
        /// </summary>
        private static JObject PromoteUserRole(User caller, JObject parameter, ExecuteCloudScriptResult result)
        {
            string targetId = (string)parameter["userPlayFabID"];
            JToken desired = parameter["desiredRole"];
            User target = PlayFabStandIn.State.Users.Find(u => u.PlayFabId == targetId);
            string error = null;
            if (target == null || desired == null || desired.Type != JTokenType.Integer)
            {
                error = "Unknown user or role";
            }
            else if (Role(caller) <= (int)desired || Role(caller) <= Role(target))
            {
                error = "Not allowed: the caller's role is too low";
            }
            else
            {
                target.ReadOnlyData[ROLE_KEY] = new Record { Value = ((int)desired).ToString() };
            }
            Log(result, error ?? string.Format("Promoted {0} to role {1}", targetId, (int)desired));
            return Outcome(error == null, error);
        }

        /// <summary>
        /// A player's role is the number in its read-only data key "Role"; 0 when unset.
        /// </summary>
        private static int Role(User user)
        {
            Record record;
            int role;
            return user.ReadOnlyData.TryGetValue(ROLE_KEY, out record) && int.TryParse(record.Value, out role) ? role : 0;
        }

        private static void Log(ExecuteCloudScriptResult result, string message)
        {
            result.Logs.Add(new LogStatement { Level = "Info", Message = message });
        }

        private static JObject Outcome(bool successful, string error)
        {
            return new JObject { ["successful"] = successful, ["error"] = error };
        }
    }
}
