// TelneTroMessageController imports WELRITECNet but uses nothing from it; a namespace exists only through a type.
namespace WELRITECNet
{
	internal enum Unused { }
}
