/// <summary>
/// Every value is explicit, so declaration order does not matter. Casting an integer not listed
/// here yields an unnamed value.
/// </summary>
public enum Error
{
    /// <summary>
    /// None (0) is distinct from OK (200), so a zero code does not mean success.
    /// </summary>
    None = 0,

    // BEGIN BEHAVIOR ERROR CODES

    // Success
    OK                                              = 200,

    // Change Nickname error codes 
    NICKNAME_BLANK                                  = 1001,
    /// <summary>
    /// These follow NICKNAME_BLANK (1001) in sequence. 1005 and 1006 are not named, and the next
    /// named nickname code is 1007.
    /// </summary>
    NICKNAME_FORMAT_LENGTH_MESSAGE                  = 1002,
    NICKNAME_FORMAT_INVALID_MESSAGE                 = 1003,
    NICKNAME_NOTGOOD_WORD                           = 1004,

    // It means nickname is used another account
    NICKNAME_CANNOT_CHANGE                          = 1007,
    // END BEHAVIOR ERROR CODES

    // BEGIN COMMON ERROR CODES
    // User not found
    USER_NOT_EXISTED                                = 410,
    // The account has banned
    BAN_ACCOUNT                                     = 423,

    // Api can not connect server
    CONNECTION                                      = 9002,

    // Request data is invalid
    INVALID_DATA                                    = 2,
    // Login key invalid
    LOGIN_FAILED                                    = 9004,
    // Unknown exception
    UNKNOWN_EXCEPTION                               = 9005,
    // Display maintenance screen to the player (when server is under maintenance)
    MAINTENANCE                                     = 503,
    // Device changed error code
    DEVICE_CHANGED                                  = 409,
    // Force update app
    FORCE_UPDATE_APP                                = 426,
    // TOKEN_EXPIRE
    TOKEN_EXPIRE                                    = 406,
    // TIME_OUT
    TIME_OUT                                        = 408,

    //Detect root when start app
    DETECT_ROOT_USER_MAKE_CRASH                     = 7001,
    /// <summary>
    /// This is the 7002 partner of 7001, both used for the rooted-device check at start-up.
    /// </summary>
    DETECT_ROOT_USER_POPUP_ERROR                    = 7002,

    //Detect hacker
    ERROR_WITH_SERVER_HANDLE                        = 8001,
    /// <summary>
    /// This is the critical 8002 variant of ERROR_WITH_SERVER_HANDLE (8001).
    /// </summary>
    ERROR_WITH_SERVER_HANDLE_CRITICAL               = 8002,

    //processing
    ERROR_PROCESSING                                = 1040
    // END CODE
}
