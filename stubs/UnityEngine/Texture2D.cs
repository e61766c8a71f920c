// Stand-in for UnityEngine.Texture2D: really stores its pixels (row by row from the bottom left); nothing is uploaded to a GPU.
namespace UnityEngine {
    public enum TextureFormat {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
    }

    public class Texture2D : Texture {
        private Color[] pixels;

        public TextureFormat format { get; private set; }
        private bool isReadable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and only the base level is stored; with mipChain true Unity
        /// allocates a full mipmap chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels() => GetPixels(0, 0, width, height);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++) {
                System.Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            }
            return block;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new System.ArgumentException("Array size must be at least width*height");
            for (int row = 0; row < blockHeight; row++) {
                System.Array.Copy(colors, row * blockWidth, pixels, (y + row) * width + x, blockWidth);
            }
        }

        /// Unity uploads the changed pixels here; the stand-in only keeps whether the pixels stay readable.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) {
            // updateMipmaps is ignored, as there are no mip levels to rebuild.
            if (makeNoLongerReadable) isReadable = false;
        }

        /// Changes the size; the old pixels are dropped (cleared).
        public bool Reinitialize(int width, int height) {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }


        /// Switches to a block-compressed format (sizes multiple of 4 only); the stand-in keeps the pixels exact.
        public void Compress(bool highQuality) {
            if (width % 4 == 0 && height % 4 == 0) format = format == TextureFormat.RGB24 || format == TextureFormat.RGB565 ? TextureFormat.DXT1 : TextureFormat.DXT5;
        }

        private void CheckReadable() {
            if (!isReadable) throw new System.InvalidOperationException("Texture '" + name + "' is not readable");
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight) {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height) {
                throw new System.ArgumentException("Texture rectangle is out of bounds");
            }
        }
    }
}
