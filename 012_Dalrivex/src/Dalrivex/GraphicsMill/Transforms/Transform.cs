using System;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// Represents a transform operation. Base class for all GraphicsMill transforms.
    /// </summary>
    /// <example>This example demonstrates usage of all transforms.
    /// <para />
    /// Source code for sample 'Transforms':
    /// <code>
    /// using System;
    /// using Dalrivex.GraphicsMill;
    /// using Dalrivex.GraphicsMill.Transforms;
    /// 
    /// class TransformSample
    /// {
    ///     static void Main(string[] args)
    ///     {
    ///         int n;
    ///         Console.WriteLine("Choose the transform you want to apply:");
    ///         Console.WriteLine("1. Color Noise");
    ///         Console.WriteLine("2. Convolution");
    ///         Console.WriteLine("3. Soft blur");
    ///         Console.WriteLine("4. Sharpen");
    ///         Console.WriteLine("5. Posterize");
    ///         Console.WriteLine("6. Izogelie");
    ///         Console.WriteLine("7. Flip");
    ///         Console.WriteLine("8. Texturize");
    ///         Console.WriteLine("9. Shadow");
    ///         Console.WriteLine("10. GaussianBlur");
    ///         Console.WriteLine("11. UnsharpMask");
    ///         Console.WriteLine("12. Adaptive Unsharp Mask");
    ///         Console.WriteLine("13. Scale");
    ///         Console.WriteLine("14. Noise reduction");
    ///         Console.WriteLine("15. Motion Blur");
    ///         Console.WriteLine("16. Add noise");
    /// 
    ///         n = Convert.ToInt32(Console.ReadLine());
    /// 
    ///         // Loading the source image
    ///         using (Bitmap sourceBitmap = new Bitmap("img.jpg", "JPEG"))
    ///         {
    ///             // Saving the source image
    ///             sourceBitmap.Save("source.jpg", 100, true);
    /// 
    ///             // Creating and applying the transform
    ///             switch (n)
    ///             {
    ///                 case (1):
    ///                     {
    ///                         AddNoise noise = new AddNoise(100, DistributionKind.Gaussian, true, 50);
    ///                         noise.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (2):
    ///                     {
    ///                         float[] values = new float[]{1f, 2f, 3f, 
    ///                                                      4f, 5f, 6f, 
    ///                                                      5f, 4f, 7f};
    /// 
    ///                         Convolution convolution = new Convolution(3, 3, values, 34f, 10f);
    ///                         convolution.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (3):
    ///                     {
    ///                         SoftBlur blur = new SoftBlur(50);
    ///                         blur.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (4):
    ///                     {
    ///                         Sharpen sharpen = new Sharpen(10, 30);
    ///                         sharpen.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (5):
    ///                     {
    ///                         Posterize posterize = new Posterize(PosterizeKind.Uniform, 8);
    ///                         posterize.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (6):
    ///                     {
    ///                         Isogelie isogelie = new Isogelie(10, 30);
    ///                         isogelie.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (7):
    ///                     {
    ///                         Flip flip = new Flip(FlipType.Vertical);
    ///                         flip.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (8):
    ///                     {
    ///                         Texturize texturize = new Texturize(4, 4, 20, 30, FlipType.None, FadeType.Linear, InterpolationMode.Medium);
    ///                         texturize.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (9):
    ///                     {
    ///                         Shadow shadow = new Shadow(30, 20, 30, 20);
    ///                         shadow.Apply(sourceBitmap).Save("result.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (10):
    ///                     {
    ///                         GaussianBlur gaussianBlur = new GaussianBlur(30);
    ///                         gaussianBlur.Apply(sourceBitmap).Save("result.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (11):
    ///                     {
    ///                         UnsharpMask unsharpMask = new UnsharpMask(30, 30);
    ///                         unsharpMask.Apply(sourceBitmap).Save("result.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (12):
    ///                     {
    ///                         AdaptiveUnsharpMask adaptiveUnsharpMask = new AdaptiveUnsharpMask(30, 30);
    ///                         adaptiveUnsharpMask.Apply(sourceBitmap).Save("result.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (13):
    ///                     {
    ///                         Scale scale = new Scale(1000, 100, ScaleFilter.BSpline);
    ///                         scale.Apply(sourceBitmap).Save("result.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (14):
    ///                     {
    ///                         NoiseReduction nr = new NoiseReduction(10.3F, 50, 10, 0.1F);
    ///                         nr.Apply(sourceBitmap).Save("result.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (15):
    ///                     {
    ///                         MotionBlur mb = new MotionBlur(90.3F, 50);
    ///                         mb.Apply(sourceBitmap).Save("result.jpg", 100, true);
    ///                         break;
    ///                     }
    ///                 case (16):
    ///                     {
    ///                         AddNoise noise = new AddNoise(100, DistributionKind.Gaussian, true, 50);
    ///                         noise.Apply(sourceBitmap).Save("reslut.jpg", 100, true);
    ///                         break;
    ///                     }
    ///             }
    ///         }
    ///     }
    /// }
    /// </code>
    /// </example>
    public abstract class Transform : PipelineElement, IBitmapTransform
    {
        /// <summary>
        /// The single constructor of the <see cref="Transform"/> class.
        /// </summary>
        /// <param name="name">The name of the transform.</param>
        protected Transform(string name) : base(name, true, true, false) { }


        /// <summary>
        /// Applies a transform to an image and deletes the transform.
        /// </summary>
        /// <param name="source">The source image.</param>
        /// <param name="transform">The transform to apply.</param>
        /// <returns>The transformed image.</returns>
        /// <remarks>
        /// <para>This function is similar to the <see cref="Apply(Bitmap)"/> function.
        /// The difference consists in that the <b>ApplyAndDeleteTransform</b> function
        /// disposes the specified transform after it is applied.</para>
        /// <para>The function is used in the static
        /// <b>Transform.<i>transform_name</i>.Apply()</b> functions, where
        /// <i>transform_name</i> can be one of various filters such as
        /// <see cref="Flip"/> or <see cref="AddNoise"/>.</para>
        /// </remarks>
        /// <exception cref="System.ArgumentNullException"><paramref name="source"/> is <b>null</b>.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="transform"/> is <b>null</b>.</exception>
        protected static Bitmap ApplyAndDeleteTransform(Bitmap source, Transform transform)
        {
            // The checks come before the transform is used. When either one throws, Dispose is not
            // called here, so the caller still owns the transform.
            if (source == null)
                throw new ArgumentNullException("source");
            if (transform == null)
                throw new ArgumentNullException("transform");

            // This method takes ownership of the transform. Dispose runs only after Apply returns
            // normally, so callers pass a fresh instance and must not touch it afterwards.
            Bitmap result = transform.Apply(source);
            (transform as IDisposable).Dispose();
            // The result bitmap is independent of the disposed transform and belongs to the
            // caller.
            return result;
        }


        /// <summary>
        /// Applies a transform to an image.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <returns>The transformed bitmap.</returns>
        public virtual Bitmap Apply(Bitmap source)
        {
            if (source == null)
                new ArgumentNullException("source");

            // The destination starts empty and is filled by the pipeline run. The source is only
            // read, and the caller keeps ownership of it.
            Bitmap dest = new Bitmap();
            // The chain lists the pipeline elements in processing order: the source bitmap is
            // read, passed through this transform, and written into dest.
            Pipeline.Run(source + this + dest);

            // The KeepAlive calls keep source and this reachable until Run has returned. Without
            // them, either object could become eligible for finalization while the pipeline may
            // still be working with it.
            GC.KeepAlive(source);
            GC.KeepAlive(this);

            // The caller owns the returned bitmap and is responsible for disposing it.
            return dest;
        }
    }
}
