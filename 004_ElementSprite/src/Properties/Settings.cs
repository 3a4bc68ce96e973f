/*
 * Adds the empty public constructor to the partial Settings class, whose Default instance is
 * declared in Settings.Designer.cs.
 */
namespace ElementSprite.Properties {
    
    
    // このクラスで見られるすべての設定で、これらのイベント ハンドラーを処理できます。
    //  -SettingChanging イベントは、個々の設定値が変化しかけているときに発生します。
    //  -PropertyChanged イベントは、設定値が変化した後に発生します。
    //  -SettingsLoaded イベントは、設定値がロードされた後に発生します。
    //  -SettingsSaving イベントは、設定値が保存される前に発生します。
    internal sealed partial class Settings {
		public Settings() {
		}
	}
}
