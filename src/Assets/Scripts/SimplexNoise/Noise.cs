/*
 * Builds 16x16 grids of noise values for one chunk on the GPU through a compute shader. The
 * constructor finds the kernel and uploads the seed and the permutation and simplex tables once.
 * The configs must then be set before height, soil or grassPeak runs. Each of those three calls
 * calc once per layer, with a config and a constant, then merges the grids cell by cell. Every
 * calc overwrites the shader's shared uniforms and Result buffer, so calls must not overlap.
 */
using UnityEngine;

namespace SimplexNoise
{
    public class Noise
    {
        private ComputeShader computeShader;
        private int kernel;
        private float seed;
        private NoiseConfig config_height1, config_height2, config_height3, config_precipitation, config_soil, config_grassPeak;
        /// <summary>
        /// Each layer is passed one of these as arg2. The index picks it: height uses 0 to 2, while
        /// soil and grassPeak both use 4 and 5.
        /// </summary>
        private readonly float[] SEED_RANDOM_CONSTANT = { 0.6f, -3.1415925f, 54.782f, -1428.57f, 333.35f, 6.6f,
            -52.6338f, 332.976f, -5.4128f, -8.766165f, 93.139f, 3528.17f, 644.157f};

        public Noise(float seed, ComputeShader computeShader)
        {
            this.seed = seed;
            this.computeShader = computeShader;
            kernel = computeShader.FindKernel("CSMain");
            // The seed is set once here as arg1 and is shared by every later dispatch.
            computeShader.SetFloat("arg1", seed);

            // Each table entry goes in every fourth slot, so perm[1] lands at tmp_perm[4]. This
            // matches the 16-byte stride that SetInts uses for elements of shader int arrays.
            int[] tmp_perm = new int[SimplexNoise.perm.Length * 4];
            int[] tmp_simplex = new int[SimplexNoise.simplex.Length * 4];
            int i = 0;
            foreach (var e in SimplexNoise.perm)
            {
                tmp_perm[i] = e;
                i += 4;
            }
            i = 0;
            foreach (var e in SimplexNoise.simplex)
            {
                tmp_simplex[i] = e;
                i += 4;
            }
            computeShader.SetInts("perm", tmp_perm);
            computeShader.SetInts("simplex", tmp_simplex);
        }

        public void setConfig_height1(NoiseConfig config){this.config_height1 = config;}
        public void setConfig_height2(NoiseConfig config){this.config_height2 = config;}
        public void setConfig_height3(NoiseConfig config){this.config_height3 = config;}
        public void setConfig_precipitation(NoiseConfig config){this.config_precipitation = config;}
        public void setConfig_soil(NoiseConfig config) { this.config_soil = config; }
        public void setConfig_grassPeak(NoiseConfig config) { this.config_grassPeak = config; }
        //核心方法：噪声计算。噪声函数采样，噪声函数参数，随机常数
        public float[,] calc(NoiseConfig t, float arg, int cx, int cz)
        {
            // Holds one float per column of a 16x16 chunk. It is released right after readback so
            // each call frees its own buffer.
            var output = new ComputeBuffer(256, sizeof(float));
            computeShader.SetBuffer(kernel, "Result", output);
            // Converts chunk coordinates to the world origin of the chunk, so cx = -2 gives x0 =
            // -32.
            computeShader.SetFloat("x0", cx * 16);
            computeShader.SetFloat("z0", cz * 16);
            computeShader.SetFloat("arg2", arg);
            computeShader.SetFloat("k", t.k);
            computeShader.SetFloat("b", t.b);
            computeShader.SetFloat("q", t.q);
            // The 4x4x1 thread groups must together write all 256 entries of Result.
            computeShader.Dispatch(kernel,4,4,1);
            float[] cs_data = new float[256];
            // GetData blocks until the dispatch finishes and copies the values back.
            output.GetData(cs_data);
            output.Release();
            float[,] data = new float[16, 16];
            for (int z = 0; z < 16; z++)
            {
                for (int x = 0; x < 16; x++)
                {
                    // The flat buffer is row-major by z, so cell x = 3, z = 2 reads entry 35.
                    data[z, x] = cs_data[z * 16 + x];
                }
            }
            return data;
        }

        /// <summary>
        /// Does the same steps as the other overload, but takes k, b and q from a NoiseConfigError.
        /// </summary>
        public float[,] calc(NoiseConfigError t, float arg, int cx, int cz)
        {
            var output = new ComputeBuffer(256, sizeof(float));
            computeShader.SetBuffer(kernel, "Result", output);
            computeShader.SetFloat("x0", cx * 16);
            computeShader.SetFloat("z0", cz * 16);
            computeShader.SetFloat("arg2", arg);
            computeShader.SetFloat("k", t.k);
            computeShader.SetFloat("b", t.b);
            computeShader.SetFloat("q", t.q);
            computeShader.Dispatch(kernel, 4, 4, 1);
            float[] cs_data = new float[256];
            output.GetData(cs_data);
            output.Release();
            float[,] data = new float[16, 16];
            for (int z = 0; z < 16; z++)
            {
                for (int x = 0; x < 16; x++)
                {
                    data[z, x] = cs_data[z * 16 + x];
                }
            }
            return data;
        }

        /// <summary>
        ///     线性地获取噪声值
        /// </summary>
        public float[,] height(int cx, int cz)
        {
            float[,] h1 = calc(config_height1,SEED_RANDOM_CONSTANT[0],cx,cz);
            float[,] h2 = calc(config_height2,SEED_RANDOM_CONSTANT[1],cx,cz);
            float[,] h3 = calc(config_height3,SEED_RANDOM_CONSTANT[2],cx,cz);
            float[,] data = new float[16, 16];
            for (int z = 0; z < 16; z++)
            {
                for (int x = 0; x < 16; x++)
                {
                    // The three layers are summed and then clamped, so 100 + 120 + 60 = 280
                    // becomes 255.
                    data[z, x] = Mathf.Clamp(h1[z, x] + h2[z, x] + h3[z, x], 0, 255);
                }
            }
            return data;
        }

        /// <summary>
        ///     线性地获取土壤情况
        /// </summary>
        public float[,] soil(int cx, int cz)
        {
            float[,] s = calc(config_soil, SEED_RANDOM_CONSTANT[4], cx, cz);
            // A second field from config_soil.e perturbs the base soil layer.
            float[,] e = calc(config_soil.e, SEED_RANDOM_CONSTANT[5], cx, cz);
            for (int z = 0; z < s.GetLength(0); z++)
            {
                for (int x = 0; x < s.GetLength(1); x++)
                {
                    // The result is kept in [0, 1], so 0.8 + 0.5 gives 1. The sum is written back
                    // into s.
                    s[z, x] = Mathf.Clamp(s[z, x] + e[z, x], 0, 1);
                }
            }
            return s;
        }
        
        /// <summary>
        ///     创建草原和高原
        /// </summary>
        public float[,] grassPeak(int cx, int cz)
        {
            // This uses the same constants as soil, so only the configs tell the two fields apart.
            float[,] s = calc(config_grassPeak, SEED_RANDOM_CONSTANT[4], cx, cz);
            float[,] e = calc(config_grassPeak.e, SEED_RANDOM_CONSTANT[5], cx, cz);
            for (int z = 0; z < s.GetLength(0); z++)
            {
                for (int x = 0; x < s.GetLength(1); x++)
                {
                    // Unlike soil, the sum is not clamped and keeps whatever range the two layers
                    // give.
                    s[z, x] = s[z, x] + e[z, x];
                }
            }
            return s;
        }
    }
}
