namespace TelneTro
{
	public enum LorePanelType { STORY, CHARACTER, TITAN, GAME_MODE }
}
