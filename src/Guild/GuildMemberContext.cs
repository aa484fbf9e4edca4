/*
 * Wraps either a current guild member or a pending join request for display, taking the shared
 * user info from whichever one it was given. Each constructor sets one source and nulls the other,
 * and the properties branch on which one is present. Member-only values such as check-in, join
 * date and role give empty strings, zero, false or NONE for a request. Name, avatar, rank and
 * good-job values read UserInfoCommon for both kinds. Formatted texts come from GameDefine format
 * patterns, so display wording is changed there rather than here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
    /// <summary>
    /// ギルドメンバーコンテキスト
    /// </summary>
    public class GuildMemberContext
    {
        public AppData.UserGuildMember UserGuildMember;
        public AppData.UserGuildMemberRequest UserGuildMemberRequest;
        public AppData.UserInfoCommon UserInfoCommon;
        /// <summary>
        /// Role and RoleIcon get values only for masters and sub masters in the member constructor;
        /// plain members and requests leave them null.
        /// </summary>
        public string Role;
        public string RoleIcon;

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="userGuildMember">ユーザギルドメンバー</param>
        public GuildMemberContext(AppData.UserGuildMember userGuildMember)
        {
            UserGuildMember = userGuildMember;
            UserGuildMemberRequest = null;
            UserInfoCommon = UserGuildMember.UserInfo;

            if (UserGuildMember != null)
            {
                // Roles other than MASTER and SUBMASTER match no case, so Role and RoleIcon keep
                // their default null.
                switch (UserGuildMember.Role)
                {
                    case GuildMemberRoleEnum.MASTER:
                        RoleIcon = GameDefine.ROLE_MASTER_ICON;
                        Role = GameDefine.ROLE_MASTER;
                        break;
                    case GuildMemberRoleEnum.SUBMASTER:
                        RoleIcon = GameDefine.ROLE_SUB_ICON;
                        Role = GameDefine.ROLE_SUB;
                        break;
                }
            }
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="userGuildMemberRequest">ユーザギルドリクエスト</param>
        public GuildMemberContext(AppData.UserGuildMemberRequest userGuildMemberRequest)
        {
            UserGuildMember = null;
            UserGuildMemberRequest = userGuildMemberRequest;
            // A request carries no role, so Role and RoleIcon stay null for this kind of context.
            UserInfoCommon = UserGuildMemberRequest.UserInfo;
        }

        /// <summary>
        /// 自分ですか
        /// </summary>
        public bool IsMyseft
        {
            get
            {
                bool isSelf = false;
                // The signed-in user comes from UserInfoService; the result is false when that
                // user or the member is absent, so a request context is never treated as self.
                AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
                if (userInfo != null && UserGuildMember != null)
                {
                    isSelf = userInfo.Id == UserGuildMember.UserId;
                }

                return isSelf;
            }
        }

        /// <summary>
        /// subマスターですか
        /// </summary>
        public bool IsSub
        {
            get
            {
                bool isSubMaster = false;
                if (UserGuildMember != null)
                {
                    isSubMaster = UserGuildMember.Role == GuildMemberRoleEnum.SUBMASTER;
                }

                return isSubMaster;
            }
        }

        /// <summary>
        /// メンバーですか
        /// </summary>
        public bool IsMember
        {
            get
            {
                return !(UserGuildMember == null);
            }
        }

        /// <summary>
        /// ユーザーID
        /// </summary>
        public string UserId
        {
            get
            {
                // Reads UserInfoCommon, so it works for members and requests alike.
                return UserInfoCommon.Id;
            }
        }

        /// <summary>
        /// ギルドメンバーアバター
        /// </summary>
        public string Avatar
        {
            get
            {
                return UserInfoCommon.Leader.ThumbnailImageId;
            }
        }

        /// <summary>
        /// ニックネーム
        /// </summary>
        public string NickName
        {
            get
            {
                return UserInfoCommon.Nickname;
            }
        }

        /// <summary>
        /// 最後のログイン
        /// </summary>
        public string LastLogin
        {
            get
            {
                // LAST_LOGIN is a format pattern that is filled with LastPlayDateTime.
                return string.Format(GameDefine.LAST_LOGIN, UserInfoCommon.LastPlayDateTime);
            }
        }

        /// <summary>
        /// チェックイン日
        /// </summary>
        public string CheckIn
        {
            get
            {
                if (UserGuildMember != null)
                {
                    // LastCheckIn is handed to TimeHelper.AgoCheckIn for its text; request
                    // contexts get an empty string.
                    return TimeHelper.AgoCheckIn(UserGuildMember.LastCheckIn);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 加入日
        /// </summary>
        public string JoinDay
        {
            get
            {
                if (UserGuildMember != null)
                {
                    // JoinedAt is converted to a DateTime and year, month and day are passed as
                    // separate arguments, so DAY_JOIN decides their order and separators; a join
                    // on 2 March passes (year, 3, 2).
                    System.DateTime joinDate = TimeHelper.ConvertTickToDayTime(UserGuildMember.JoinedAt);
                    return string.Format(GameDefine.DAY_JOIN, joinDate.Year, joinDate.Month, joinDate.Day);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// ランクの表示
        /// </summary>
        public string Rank
        {
            get
            {
                return string.Format(GameDefine.GUILD_RANK, UserInfoCommon.Rank);
            }
        }

        /// <summary>
        /// ユーザー設定クラス
        /// </summary>
        public string ClassIcon
        {
            get
            {
                return UserInfoCommon.ClassIconId;
            }
        }

        /// <summary>
        /// グッドジョブ
        /// </summary>
        public string GoodJob
        {
            get
            {
                return string.Format(GameDefine.GUILD_GJ, UserInfoCommon.GoodJob);
            }
        }

        /// <summary>
        /// マスターまたはサブマスターですか
        /// </summary>
        public bool IsManager
        {
            get
            {
                if (UserGuildMember != null)
                {
                    // Any role other than MEMBER counts as a manager, so masters and sub masters
                    // both return true; requests return false.
                    return !(UserGuildMember.Role == GuildMemberRoleEnum.MEMBER);
                }

                return false;
            }
        }

        /// <summary>
        /// 新しくです　
        /// </summary>
        public bool IsNew
        {
            get
            {
                // Only request contexts are new here; member contexts always return false.
                if (UserGuildMemberRequest != null)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// メンバー権限
        /// </summary>
        public GuildRole MemberRole
        {
            get
            {
                // Starts at NONE, which request contexts keep. MASTER and SUBMASTER both map to
                // GuildRole.MASTER, so this value cannot tell them apart; IsSub can.
                GuildRole role = GuildRole.NONE;

                if (UserGuildMember != null)
                {
                    switch (UserGuildMember.Role)
                    {
                        case GuildMemberRoleEnum.MASTER:
                            role = GuildRole.MASTER;
                            break;
                        case GuildMemberRoleEnum.SUBMASTER:
                            role = GuildRole.MASTER;
                            break;
                        case GuildMemberRoleEnum.MEMBER:
                            role = GuildRole.MEMBER;
                            break;
                    }
                }

                return role;
            }
        }

        /// <summary>
        /// 最終ログイン表示用のメンバー権限
        /// </summary>
        public GuildRoleLastLogin MemberRoleLastLogin
        {
            get
            {
                // Defaults to MEMBER, which requests and plain members keep; masters and sub
                // masters both become MASTER.
                GuildRoleLastLogin role = GuildRoleLastLogin.MEMBER;

                if (UserGuildMember != null)
                {
                    switch (UserGuildMember.Role)
                    {
                        case GuildMemberRoleEnum.MASTER:
                            role = GuildRoleLastLogin.MASTER;
                            break;
                        case GuildMemberRoleEnum.SUBMASTER:
                            role = GuildRoleLastLogin.MASTER;
                            break;
                    }
                }

                return role;
            }
        }

        /// <summary>
        /// 参加日時
        /// </summary>
        public long JoinAt
        {
            get
            {
                // Request contexts return 0 because they have no join time.
                if (UserGuildMember != null)
                {
                    return UserGuildMember.JoinedAt;
                }

                return 0;
            }
        }

        /// <summary>
        /// 最終チェックイン日時
        /// </summary>
        public long ChekInTime
        {
            get
            {
                // Request contexts return 0 because they have no check-in time.
                if (UserGuildMember != null)
                {
                    return UserGuildMember.LastCheckIn;
                }

                return 0;
            }
        }
    }
}
