// Two HUD scripts import UIENUMS but use nothing from it; a namespace exists only through a type.
namespace UIENUMS
{
	internal enum Unused { }
}
