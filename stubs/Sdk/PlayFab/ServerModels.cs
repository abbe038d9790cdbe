// Stand-in for the PlayFab SDK: server and admin request and result models the game uses.
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab.ServerModels
{
    public enum UserDataPermission
    {
        Private,
        Public
    }

    /// <summary>
    /// Holds only the fields the game uses; the SDK's request and result models declare more.
    /// </summary>
    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon<GetUserDataRequest>
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest
    {
        public string PlayFabId;
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon<UpdateUserDataRequest>
    {
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon<GetTitleDataRequest>
    {
        public Dictionary<string, string> Data;
    }

    public class SetTitleDataRequest
    {
        public string Key;
        public string Value;
    }

    public class SetTitleDataResult : PlayFabResultCommon<SetTitleDataRequest>
    {
    }
}

namespace PlayFab.AdminModels
{
    public class UserAccountInfo : ClientModels.UserAccountInfo
    {
    }

    public class LookupUserAccountInfoRequest
    {
        public string PlayFabId;
        public string TitleDisplayName;
    }

    public class LookupUserAccountInfoResult : PlayFabResultCommon<LookupUserAccountInfoRequest>
    {
        public UserAccountInfo UserInfo;
    }
}
