namespace EnumX {

	public class enums {

		// Clip names under Resources/: the value's name is the path (MainMenuController plays "them").
		public enum audio_clips {
			them
		}

	}

}
