public static class AudioManager { }
