/// <summary>
/// License check outcomes with fixed numeric codes. The error codes are not consecutive.
/// </summary>
public enum LVLResult
{
	LICENSED = 0,
	NOT_LICENSED = 1,
	LICENSED_OLD_KEY = 2,
	ERROR_NOT_MARKET_MANAGED = 3,
	ERROR_SERVER_FAILURE = 4,
	ERROR_CONTACTING_SERVER = 257,
	ERROR_INVALID_PACKAGE_NAME = 258,
	ERROR_NON_MATCHING_UID = 259,
	NO_RESULT = 999,
	ERROR_JAVA = 1000
}
