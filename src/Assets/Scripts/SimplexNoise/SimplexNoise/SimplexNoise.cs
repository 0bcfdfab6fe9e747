namespace SimplexNoise {
    public struct NoiseConfigError {//error in min&max
        public float q;
        public float k;
        public float b;
        public NoiseConfigError(float max,float min,float q) {
            this.q = q;
            this.k = (max - min) / 2.0f;
            this.b = (max + min) / 2.0f;
        }
    }

    public struct NoiseConfig {
        public float q;
        public float k;
        public float b;
        public NoiseConfigError e;
        public NoiseConfig(float min, float max, float q, float eMin, float eMax, float eQ) {
            this.q = q;
            this.k = (max - min) / 2.0f;
            this.b = (max + min) / 2.0f;
            this.e = new NoiseConfigError(eMax, eMin, eQ);
        }
    }
}
