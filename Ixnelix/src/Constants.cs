/*
 * Declares a class that has no members.
 */
namespace Ixnelix {
	class Constants {
                
	}
}
