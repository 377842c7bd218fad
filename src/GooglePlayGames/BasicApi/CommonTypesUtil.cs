/*
 * Success means the status's underlying numeric value is greater than zero.
 */
namespace GooglePlayGames.BasicApi {
    public class CommonTypesUtil {
        public static bool StatusIsSuccess(ResponseStatus status) {
            return (int)status > 0;
        }
    }
}
