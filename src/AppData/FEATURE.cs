namespace AppData
{
	/// <summary>
	/// Implicit values run by order from MENU_CAMPAIGN_BUTTON at 0 to the last member at 9, so
	/// append new features at the end.
	/// </summary>
	public enum FEATURE
	{
        //  **********************
        //      Menu 
        //  **********************
        // メニュー画面のキャンペーンボタン
        MENU_CAMPAIGN_BUTTON,

        // フレンド招待ボタン
        INVITE_FRIEND_BUTTON,

        // ディメンション要素 -- マイページのお知らせボタン
        MYPAGE_NEWS_BUTTON,

        // ディメンション要素 -- メニュー画面ショップリスト
        SHOP_LIST_MENU,
        
        // ディメンション要素 -- メニュー画面フレンドリスト
        FRIEND_LIST_MENU,

        // FGO要素 -- メニュー
        MENU_LIST_MENU,

        // FGO要素 -- 10連わかめLOBI
        LOBI,

        // FGO要素 -- wikiへの誘導表示
        SHOW_WIKI,

        // FGO要素 -- 遊び方デモの再生
        HOW_TO_PLAY,

        /// <summary>
        /// ツイッターへのリンクボタン
        /// </summary>
        LINK_TWITTER_BUTTON
    }
}
