/*
 * Static helpers that each send one Unity Analytics custom event with no parameters, for the ad or
 * bonus moment described above each method. Nothing here holds state, and the methods can be
 * called in any order.
 */
using UnityEngine.Analytics;

namespace Lorvolin
{
    public class AnalyticsManager
    {
        //初回起動(アプリチュートリアル完了)もしくはログインボーナス受け取り時
        public static void SendDisplayResumeBonusEvent()
        {
            // Only the event name is sent, so each call records a bare occurrence with no extra
            // data.
            Analytics.CustomEvent("DisplayResumeBonus");
        }

        //ログインボーナスの広告視聴
        public static void SendResumeBonusMovieCompletedEvent()
        {
            Analytics.CustomEvent("ResumeBonusMovieCompleted");
        }

        //ギフトボックスを開く時
        public static void SendOpenPresentBoxEvent()
        {
            Analytics.CustomEvent("OpenPresentBox");
        }

        //ギフトボックスの5倍の広告視聴
        public static void SendPresentBoxMovieCompletedEvent()
        {
            Analytics.CustomEvent("PresentBoxMovieCompleted");
        }

        //遠征の待機時間が10分以上残っている時
        public static void SendDisplayExpeditionImmediateReturnEvent()
        {
            Analytics.CustomEvent("DisplayExpeditionImmediateReturn");
        }

        //遠征時間を即時解決する広告視聴
        public static void SendExpeditionImmediateReturnCompletedEvent()
        {
            // The sent string contains Movie while the method name does not, so search analytics
            // data by this string.
            Analytics.CustomEvent("ExpeditionImmediateReturnMovieCompleted");
        }


        //ダイヤショップのラインナップが一周した時
        public static void SendDisplayShopRefreshEvent()
        {
            Analytics.CustomEvent("DisplayShopRefresh");
        }

        //ダイヤショップの商品を一部リフレッシュする広告視聴
        public static void SendShopRefreshMovieCompleted()
        {
            Analytics.CustomEvent("ShopRefreshMovieCompleted");
        }

        //広告エラー処理に入った回数
        public static void SendMovieErrorEvent()
        {
            // Like the others, this records a count only, with no error details attached.
            Analytics.CustomEvent("MovieError");
        }

        //広告未再生処理に入った回数
        public static void SendMovieNotReadyEvent()
        {
            Analytics.CustomEvent("MovieNotReady");
        }
    }
}
