namespace Ixnelix {
	class Constants {
                
	}
}
