// A stand-in for the Unity engine's GPU part: ComputeShader runs the game's noise kernel CSMain on the CPU.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ComputeBuffer
    {
        // count elements of stride bytes; the kernel writes element n at byte n * stride, GetData reads from byte 0
        internal float[] data;
        internal int stride;
        public ComputeBuffer(int count, int stride) { this.stride = stride; data = new float[count * stride / sizeof(float)]; }
        public void GetData(float[] output) { Array.Copy(data, output, output.Length); }
        public void Release() { data = null; }
    }

    public class ComputeShader
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int[]> ints = new Dictionary<string, int[]>();
        readonly Dictionary<string, ComputeBuffer> buffers = new Dictionary<string, ComputeBuffer>();

        public int FindKernel(string name) => name == "CSMain" ? 0 : -1;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInts(string name, params int[] values) { ints[name] = values; }
        /// <summary>
        /// The buffer is bound for every kernel here; Unity binds it only to the kernel at
        /// kernelIndex.
        /// </summary>
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) { buffers[name] = buffer; }

        // CSMain, 4x4 threads a group: Result[j*16 + i] = k * noise((x0 + i) * q, (z0 + j) * q, arg1, arg2) + b
        public void Dispatch(int kernelIndex, int groupsX, int groupsY, int groupsZ)
        {
            ComputeBuffer result = buffers["Result"];
            float q = floats["q"], k = floats["k"], b = floats["b"], x0 = floats["x0"], z0 = floats["z0"], arg1 = floats["arg1"], arg2 = floats["arg2"];
            perms = ints["perm"];
            corners = ints["simplex"];
            for (int j = 0; j < groupsY * 4; j++)
                for (int i = 0; i < groupsX * 4; i++)
                    result.data[(j * 16 + i) * result.stride / sizeof(float)] = k * noise((x0 + i) * q, (z0 + j) * q, arg1, arg2) + b;
        }

        // the int arrays hold one value in each group of four, as HLSL pads them
        int[] perms, corners;
        int perm(int i) => perms[i * 4];
        int simplex(int c, int k) => corners[(c * 4 + k) * 4];

        // 4-D simplex noise in -1..1
        float noise(float x, float y, float z, float w)
        {
            const float F4 = 0.309016994f, G4 = 0.138196601f;
            float s = (x + y + z + w) * F4;
            Span<int> cell = stackalloc int[] { (int)MathF.Floor(x + s), (int)MathF.Floor(y + s), (int)MathF.Floor(z + s), (int)MathF.Floor(w + s) };
            float t = (cell[0] + cell[1] + cell[2] + cell[3]) * G4;
            Span<float> d = stackalloc float[] { x - cell[0] + t, y - cell[1] + t, z - cell[2] + t, w - cell[3] + t };
            int c = (d[0] > d[1] ? 32 : 0) + (d[0] > d[2] ? 16 : 0) + (d[1] > d[2] ? 8 : 0)
                + (d[0] > d[3] ? 4 : 0) + (d[1] > d[3] ? 2 : 0) + (d[2] > d[3] ? 1 : 0);
            Span<float> v = stackalloc float[4];
            float n = 0f;
            for (int corner = 0; corner < 5; corner++)
            {
                float r = 0.6f;
                int h = 0;
                for (int a = 3; a >= 0; a--)
                {
                    int o = simplex(c, a) >= 4 - corner ? 1 : 0;
                    v[a] = d[a] - o + corner * G4;
                    r -= v[a] * v[a];
                    h = perm((cell[a] & 255) + o + h);
                }
                if (r <= 0f) continue;
                // gradient: zero on axis gi / 8, the other three axes signed by the bits of gi % 8
                int gi = h % 32, bit = 4;
                float g = 0f;
                for (int a = 0; a < 4; a++)
                {
                    if (a == gi / 8) continue;
                    g += (gi & bit) != 0 ? -v[a] : v[a];
                    bit >>= 1;
                }
                n += r * r * r * r * g;
            }
            return 27f * n;
        }
    }
}
