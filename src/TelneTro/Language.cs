namespace TelneTro
{
	// Numbered without gaps from ENGLISH to MAX_VALUE: the language test loop in UILogic steps with ++.
	public enum Language { ENGLISH, FRENCH, ITALIAN, GERMAN, SPANISH, RUSSIAN, POLISH, PORTUGUESE, JAPANESE, TRADITIONAL_CHINESE, KOREAN, MAX_VALUE }
}
