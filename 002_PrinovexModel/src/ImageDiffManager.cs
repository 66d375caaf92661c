/*
 * Wraps a native image-comparison engine in a managed class. Static calls start and stop the
 * engine using the configuration directory. Each ImageDiffManager instance owns one native manager
 * handle, which its constructor creates and which Dispose or the finalizer releases. Most public
 * methods pass their arguments and that handle to a matching native entry point and return the
 * ImageBridge it produces. Where the native side expects arrays of structs, points, rectangles or
 * layers are copied into unmanaged blocks, and each block is freed after the call. Layer lists and
 * stored positions that come back through native memory are copied into managed arrays before
 * their buffers are freed or handed back.
 */
using Prinovex.Core.Config;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Prinovex.Model
{
    /// <summary>
    /// Holds the rotation codes that RotateImage casts to int for the native rotation call.
    /// </summary>
    public static class ROTATE
    {
        /// <summary>
        /// Equals the number of rotations in TYPE, which run from 0 to 3.
        /// </summary>
        public static readonly int TYPE_SIZE = 4;
        public enum TYPE
        {
            CLOCK_WISE_90 = 0,
            CLOCK_WISE_180 = 1,
            CLOCK_WISE_270 = 2,
            /// <summary>
            /// Members without an explicit value continue from the previous one, so CLOCK_WISE_0 is
            /// 3, and ROT_0 and NO_ROTATE are aliases of that same 3. The four distinct rotations
            /// therefore fill 0 through 3, which is the count TYPE_SIZE gives.
            /// </summary>
            CLOCK_WISE_0,
            ROT_0 = CLOCK_WISE_0,
            NO_ROTATE = CLOCK_WISE_0,
            /// <summary>
            /// NONE is -1, outside the 0 to 3 range counted by TYPE_SIZE, so an array indexed by
            /// TYPE with TYPE_SIZE slots has no slot for it. RotateImage still passes it on as -1.
            /// </summary>
            NONE = -1
        }
    }


    /// <summary>
    /// Implements IDisposable because each instance owns a native handle. An instance that is not
    /// disposed keeps its native manager until the finalizer runs.
    /// </summary>
    public class ImageDiffManager : IDisposable
    {
        /// <summary>
        /// Created when the type's static fields are initialized, so the shared instance gets its
        /// own native manager at that point through the constructor.
        /// </summary>
        private static ImageDiffManager _instance = new ImageDiffManager();
        public static ImageDiffManager Instance => _instance;

        /// <summary>
        /// Every import uses the Cdecl calling convention. No CharSet is given, so string arguments
        /// such as paths are marshalled as ANSI strings.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void initializeImageDiffEngine(string workingDirRootPath);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void finalizeImageDiffEngine();
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr createImageDiffManager();
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void disposeImageDiffManager(IntPtr manager);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void ReturnBackImagePtr(IntPtr obj);


        /// <summary>
        /// Passes ConfigPath.ConfigDir to the native engine as its working directory root;
        /// finalizeEngine is the matching shutdown call.
        /// </summary>
        public static void initializeEngine()
        {
            initializeImageDiffEngine(ConfigPath.ConfigDir);
        }
        public static void finalizeEngine()
        {
            finalizeImageDiffEngine();
        }

        /// <summary>
        /// Opaque handle to the native manager. Every instance method passes it as the first native
        /// argument, and Dispose(bool) resets it to IntPtr.Zero after releasing it.
        /// </summary>
        IntPtr NativeManager
        {
            get; set;
        }
        /// <summary>
        /// Each construction creates a separate native manager, including the one behind Instance.
        /// </summary>
        public ImageDiffManager()
        {
            NativeManager = createImageDiffManager();
        }


        /// <summary>
        /// Runs only if Dispose was not called, because Dispose suppresses finalization. It
        /// releases the native handle with disposing set to false.
        /// </summary>
        ~ImageDiffManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases the handle and then suppresses the finalizer. A second call finds IntPtr.Zero
        /// and releases nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

        }

        /// <summary>
        /// prev_size is passed by reference, so the native side receives the address of the
        /// caller's MSize. Any value it writes there is what the caller sees after the call
        /// returns.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge updateDiffImageImageDiffManager(
                                    IntPtr manager,
                                    string prev_path,
                                    string post_path,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size
                                );
        /// <summary>
        /// Forwards every argument unchanged together with this instance's handle. The caller's
        /// prev_size variable is updated in place through the ref.
        /// </summary>
        public ImageBridge UpdateDiffImage(
                            string prev_path,
                            string post_path,
                            [In] ColorInfo color,
                            [In] TransformInfo transform,
                            [In] DiffInfo diff,
                            bool src_to_grayscale,
                            bool force_image_load,
                            ref MSize prev_size
                    )
        {

            return updateDiffImageImageDiffManager(
                                                    NativeManager,
                                                    prev_path,
                                                    post_path,
                                                    color,
                                                    transform,
                                                    diff,
                                                    src_to_grayscale,
                                                    force_image_load,
                                                    ref prev_size);

        }

        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge updateDiffImageWithAutoScalingPerspectiveImageDiffManager(
                                    IntPtr manager,
                                    string prev_path,
                                    string post_path,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size,
                                    double match_par
                                    );

        /// <summary>
        /// Takes the same arguments as UpdateDiffImage with match_par added as the final value,
        /// which is passed on without any check or change.
        /// </summary>
        public ImageBridge UpdateDiffImageWithAutoScalingPerspective(
                                    string prev_path,
                                    string post_path,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size,
                                    double match_par
                                    )
        {

            return updateDiffImageWithAutoScalingPerspectiveImageDiffManager(
                                                                        NativeManager,
                                                                        prev_path,
                                                                        post_path,
                                                                        color,
                                                                        transform,
                                                                        diff,
                                                                        src_to_grayscale,
                                                                        force_image_load,
                                                                        ref prev_size,
                                                                        match_par
                                );

        }



        /// <summary>
        /// The two point arguments are raw pointers here; UpdateDiffImageWithAutoScalingLinear
        /// builds the unmanaged arrays they point to.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge updateDiffImageWithAutoScalingLinearImageDiffManager(
            IntPtr manager,
            string prev_path,
            string post_path,
            [In] IntPtr prev_point,
            [In] IntPtr post_point,
            [In] ColorInfo color,
            [In] TransformInfo transform,
            [In] DiffInfo diff,
            bool src_to_grayscale,
            bool force_image_load,
            ref MSize prev_size
            );
        /// <summary>
        /// Copies exactly the first three points of each array into unmanaged blocks before the
        /// call, so both arrays need at least three entries; later entries are ignored. Any
        /// exception while packing or during the call yields a default ImageBridge instead of
        /// propagating.
        /// </summary>
        public ImageBridge UpdateDiffImageWithAutoScalingLinear(
            string prev_path,
            string post_path,
            [In] PointD[] prev_point,
            [In] PointD[] post_point,
            [In] ColorInfo color,
            [In] TransformInfo transform,
            [In] DiffInfo diff,
            bool src_to_grayscale,
            bool force_image_load,
            ref MSize prev_size
            )
        {
            // Both pointers start at IntPtr.Zero so the finally block can free them even when the
            // first allocation throws; FreeHGlobal does nothing for IntPtr.Zero.
            IntPtr prev_ptr = IntPtr.Zero, post_ptr = IntPtr.Zero;
            try
            {
                // Each block holds three PointD structs back to back, that is, three times the
                // marshalled size of PointD.
                prev_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PointD)) * 3);
                post_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PointD)) * 3);
                // IntPtr.Size is 8 in a 64-bit process, so the full 64-bit address is read there;
                // otherwise the 32-bit value is widened to long. Either way the address is rebuilt
                // into a fresh IntPtr below.
                bool is_32bits = true;
                if (System.IntPtr.Size == 8) { is_32bits = false; }
                long prev_ptr_alias = is_32bits ? prev_ptr.ToInt32() : prev_ptr.ToInt64();
                long post_ptr_alias = is_32bits ? post_ptr.ToInt32() : post_ptr.ToInt64();
                // These copies act as moving write cursors, which leaves prev_ptr and post_ptr at
                // the block starts for the native call and for FreeHGlobal.
                System.IntPtr prev_ptr_ = new IntPtr(prev_ptr_alias);
                System.IntPtr post_ptr_ = new IntPtr(post_ptr_alias);

                // Each pass writes point i of both arrays and advances each cursor by one struct
                // size, so after three passes each cursor sits three struct sizes past its start.
                // An array with fewer than three entries throws here, and control goes to the
                // catch block.
                for (int i = 0; i < 3; i++)
                {
                    Marshal.StructureToPtr(prev_point[i], prev_ptr_, true);
                    prev_ptr_ = IntPtr.Add(prev_ptr_, Marshal.SizeOf(typeof(PointD)));
                    Marshal.StructureToPtr(post_point[i], post_ptr_, true);
                    post_ptr_ = IntPtr.Add(post_ptr_, Marshal.SizeOf(typeof(PointD)));
                }


                // Passes the block starts rather than the advanced cursors, so the native side
                // reads the points from the first one.
                return updateDiffImageWithAutoScalingLinearImageDiffManager(
                                                                NativeManager,
                                                                prev_path,
                                                                post_path,
                                                                prev_ptr,
                                                                post_ptr,
                                                                color,
                                                                transform,
                                                                diff,
                                                                src_to_grayscale,
                                                                force_image_load,
                                                                ref prev_size);
            }
            catch (Exception)
            {
                // A default-constructed ImageBridge is the only failure signal the caller gets;
                // the finally block still frees both blocks.
                return new ImageBridge();
            }
            finally
            {
                // The native call only reads the points, so both blocks are freed once it returns.
                Marshal.FreeHGlobal(prev_ptr);
                Marshal.FreeHGlobal(post_ptr);
            }


        }





        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge updateDiffImageWithSubLayerPerspectiveImageDiffManager(
                                    IntPtr manager,
                                    string prev_path,
                                    string post_path,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size
                                    );

        /// <summary>
        /// Plain pass-through like UpdateDiffImage, sent to the sub-layer perspective entry point.
        /// </summary>
        public ImageBridge UpdateDiffImageWithSubLayerPerspective(
                                    string prev_path,
                                    string post_path,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size
                                    )
        {

            return updateDiffImageWithSubLayerPerspectiveImageDiffManager(
                                                                        NativeManager,
                                                                        prev_path,
                                                                        post_path,
                                                                        color,
                                                                        transform,
                                                                        diff,
                                                                        src_to_grayscale,
                                                                        force_image_load,
                                                                        ref prev_size
                                    );

        }

        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge UpdateDiffImageWithSubLayer2ImageDiffManager(
                                    IntPtr manager,
                                    string prev_path,
                                    string post_path,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size
                                    );

        /// <summary>
        /// Pass-through to the second sub-layer entry point, with the same arguments and ref
        /// behaviour as UpdateDiffImage.
        /// </summary>
        public ImageBridge UpdateDiffImageWithSubLayer2(
                                    string prev_path,
                                    string post_path,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size
                                    )
        {

            return UpdateDiffImageWithSubLayer2ImageDiffManager(
                                                                        NativeManager,
                                                                        prev_path,
                                                                        post_path,
                                                                        color,
                                                                        transform,
                                                                        diff,
                                                                        src_to_grayscale,
                                                                        force_image_load,
                                                                        ref prev_size
                                    );

        }


        /// <summary>
        /// rects is the start of an unmanaged MRect array and rects_size is its element count; the
        /// managed wrapper supplies both.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge updateDiffImageWithSubLayerPerspectiveUserImageDiffManager(
                IntPtr manager,
                string prev_path,
                string post_path,
                [In]IntPtr rects,
                int rects_size,
                [In] ColorInfo color,
                [In] TransformInfo transform,
                [In] DiffInfo diff,
                bool src_to_grayscale,
                bool force_image_load,
                ref MSize prev_size
                );

        /// <summary>
        /// Packs every rectangle in rects into one unmanaged block, passes the block start and the
        /// count, and frees the block afterwards. A null rects, or any other exception, returns a
        /// default ImageBridge.
        /// </summary>
        public ImageBridge updateDiffImageWithSubLayerPerspectiveUser(
                                    string prev_path,
                                    string post_path,
                                    [In] MRect[] rects,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool src_to_grayscale,
                                    bool force_image_load,
                                    ref MSize prev_size

        )
        {
            // Stays zero until allocation succeeds, so FreeHGlobal in the finally block does
            // nothing if no block was allocated.
            IntPtr ptr = IntPtr.Zero;
            try
            {
                // Writes both paths to the trace listeners before any packing starts.
                System.Diagnostics.Trace.WriteLine("CHECK ImageDiffManager_自動補正あり: " + prev_path + ", " + post_path + " ");
                // Count() on an array gives its Length. With 5 rectangles, the block below is 5
                // times the marshalled MRect size and the native call receives 5. An empty array
                // makes the native call receive a count of 0.
                int size = rects.Count();
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MRect)) * size);
                bool is_32bits = true;
                if (System.IntPtr.Size == 8) { is_32bits = false; }
                long ptr_alias = is_32bits ? ptr.ToInt32() : ptr.ToInt64();

                // A separate cursor, so that ptr still marks the block start for the call and for
                // the free.
                System.IntPtr rects_ptr = new IntPtr(ptr_alias);

                for (int i = 0; i < size; i++)
                {
                    Marshal.StructureToPtr(rects[i], rects_ptr, true);
                    rects_ptr = IntPtr.Add(rects_ptr, Marshal.SizeOf(typeof(MRect)));
                }

                // Passes ptr rather than the advanced cursor, so the native side sees the array
                // from its first element.
                return updateDiffImageWithSubLayerPerspectiveUserImageDiffManager(NativeManager,
                                        prev_path,
                                        post_path,
                                        ptr,
                                        size,
                                        color,
                                        transform,
                                        diff,
                                        src_to_grayscale,
                                        force_image_load,
                                        ref prev_size
                                        );
            }
            catch (Exception)
            {
                // A failure while packing or during the native call reaches the caller only as a
                // default ImageBridge; the exception itself is discarded.
                return new ImageBridge();
            }
            finally
            {
                // Runs after the native call returns or fails, so the rectangle block exists only
                // for the duration of the call.
                Marshal.FreeHGlobal(ptr);
            }
        }


        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge updateDiffImageWithSubLayer2UserImageDiffManager(
                        IntPtr manager,
                        string prevPath,
                        string postPath,
                        [In]IntPtr rects,
                        int rectsSize,
                        [In] ColorInfo color,
                        [In] TransformInfo transform,
                        [In] DiffInfo diff,
                        bool srcToGrayscale,
                        bool forceImageLoad,
                        ref MSize prevSize
                        );
        /// <summary>
        /// Uses the same packing, error handling and freeing as
        /// updateDiffImageWithSubLayerPerspectiveUser, but calls the second sub-layer entry point
        /// with the user rectangles.
        /// </summary>
        public ImageBridge updateDiffImageWithSubLayer2User(
                                    string prevPath,
                                    string postPath,
                                    [In] MRect[] rects,
                                    [In] ColorInfo color,
                                    [In] TransformInfo transform,
                                    [In] DiffInfo diff,
                                    bool srcToGrayscale,
                                    bool forceImageLoad,
                                    ref MSize prevSize
                            )
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                System.Diagnostics.Trace.WriteLine("CHECK ImageDiffManager_サブレイヤ自動補正あり: " + prevPath + ", " + postPath + " ");
                int size = rects.Count();
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MRect)) * size);
                bool is_32bits = true;
                if (System.IntPtr.Size == 8) { is_32bits = false; }
                long ptr_alias = is_32bits ? ptr.ToInt32() : ptr.ToInt64();

                System.IntPtr rects_ptr = new IntPtr(ptr_alias);

                for (int i = 0; i < size; i++)
                {
                    Marshal.StructureToPtr(rects[i], rects_ptr, true);
                    rects_ptr = IntPtr.Add(rects_ptr, Marshal.SizeOf(typeof(MRect)));
                }

                return updateDiffImageWithSubLayer2UserImageDiffManager(NativeManager,
                                        prevPath,
                                        postPath,
                                        ptr,
                                        size,
                                        color,
                                        transform,
                                        diff,
                                        srcToGrayscale,
                                        forceImageLoad,
                                        ref prevSize
                                        );
            }
            catch (Exception)
            {
                return new ImageBridge();
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }



        /// <summary>
        /// number and r are raw pointers to unmanaged arrays, and their lengths follow them as size
        /// and r_size.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern bool marshallTestImageDiffManager(
                IntPtr manager, [In] IntPtr number, int size, [In] IntPtr r,
                    int r_size);

        /// <summary>
        /// Packs number and r_array into two unmanaged blocks and calls the native test entry point
        /// with their starts and counts. It then frees both blocks and returns the native result.
        /// </summary>
        public bool marshallTest([In] int[] number, [In] MRect r, MRect[] r_array)
        {
            int size = number.Count();
            IntPtr number_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * size);
            // A cursor copy of number_ptr; ToInt64 returns the full address in both 32-bit and
            // 64-bit processes.
            System.IntPtr number_ptr_ = new IntPtr(number_ptr.ToInt64());
            for (int i = 0; i < size; i++)
            {
                // Each int is written at the cursor, and the cursor then moves on by
                // Marshal.SizeOf(int), which is four bytes, so element i sits at byte offset 4 *
                // i.
                Marshal.StructureToPtr(number[i], number_ptr_, true);
                number_ptr_ = IntPtr.Add(number_ptr_, Marshal.SizeOf(typeof(int)));
            }

            int r_size = r_array.Count();
            IntPtr r_array_ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MRect)) * r_size);
            // r_ptr advances through the block while r_array_ptr keeps the start passed as the array
            // argument.
            System.IntPtr r_ptr = new IntPtr(r_array_ptr.ToInt64());
            for (int i = 0; i < r_size; i++)
            {
                Marshal.StructureToPtr(r_array[i], r_ptr, true);
                r_ptr = IntPtr.Add(r_ptr, Marshal.SizeOf(typeof(MRect)));
            }

            // Passes the block starts rather than the advanced cursors, together with the element
            // counts.
            var result = marshallTestImageDiffManager(NativeManager, number_ptr, size, r_array_ptr, r_size);
            // Both blocks are freed as soon as the call returns, so the native side must not keep
            // these pointers.
            Marshal.FreeHGlobal(number_ptr);
            Marshal.FreeHGlobal(r_array_ptr);
            return result;
        }

        /// <summary>
        /// U1 return marshalling reads the native result as a single byte. This matches a one-byte
        /// bool rather than the four-byte default used for bool returns.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ImageDiff_rotateImage(
            string src_path, int rotate_type
                );
        /// <summary>
        /// Casts the enum to its integer code, so CLOCK_WISE_90 sends 0, CLOCK_WISE_0 sends 3 and
        /// NONE sends -1. The return value is the native call's boolean result.
        /// </summary>
        public static bool RotateImage(string src_path, ROTATE.TYPE rotate_type)
        {
            return ImageDiff_rotateImage(src_path, (int)rotate_type);
        }



        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ImageDiff_addImage(
            string src_path, string src_path1, string src_path2, 
            int x1, int y1,
            int x2, int y2);
        /// <summary>
        /// Forwards the three paths and the two coordinate pairs unchanged and returns the native
        /// one-byte result as it is; no argument is validated on the managed side.
        /// </summary>
        public static bool AddImage(string src_path, string src_path1, string src_path2, 
            int x1, int y1,
            int x2, int y2)
        {
            return ImageDiff_addImage(src_path, src_path1, src_path2, x1, y1, x2, y2);
        }

        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge diffWithTransform_ImageDiffEngine(
                        IntPtr manager,
                        string prev_path,
                        string post_path,
                        [In] ColorInfo color,
                        [In] TransformInfo transform,
                        [In] DiffInfo diff,
                        bool force_image_load
                        );

        /// <summary>
        /// Unlike the UpdateDiffImage methods, this one takes no grayscale flag and no size
        /// reference. The remaining arguments and the handle are forwarded unchanged.
        /// </summary>
        public ImageBridge diffWithTransform(
            string prev_path,
            string post_path,
            [In] ColorInfo color,
            [In] TransformInfo transform,
            [In] DiffInfo diff,
            bool force_image_load
            )
        {
            return diffWithTransform_ImageDiffEngine(
                    NativeManager,
                    prev_path,
                    post_path,
                    color,
                    transform,
                    diff,
                    force_image_load);
        }
        /// <summary>
        /// SizeParamIndex 5 names the zero-based sixth parameter, polilinesCount, as the array
        /// length. Each polyline struct carries a pointer to a point block that the managed method
        /// allocates. outputLayerInfo is passed in and out so the native side can fill in the layer
        /// count and a pointer to its layer array.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge pickupSelectedImageDiffManager(
            [In] IntPtr manager,
            [In] string srcPath,
            [In] double canvas_width,
            [In] double canvas_height,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] MPolyline[] polilines,
            [In] int polilinesCount,
            [In] string outputDirPath,
            [In] ColorInfo colorInfo,
            [In, Out] ref LayerInfo outputLayerInfo);

        /// <summary>
        /// 画面底面の領域を抜き出す処理
        /// </summary>
        /// <param name="prevPath">差分比較元の画像パス</param>
        /// <param name="colorInfo">キャンバス背景色</param>
        /// <param name="outputDirPath">画像出力先パス</param>
        /// <param name="canvas_width">画面幅</param>
        /// <param name="canvas_heigth">画面高さ</param>
        /// <param name="polylines">抜き出す領域</param>
        /// <returns>（ImageBridge, Layer[]）</returns>
        public (ImageBridge, Layer[]) PickupSelectedLayerImage(
            [In] string prevPath,
            [In] double canvas_width, 
            [In] double canvas_heigth,
            [In]PointCollection[] polylines,
            [In] string outputDirPath,
            [In] ColorInfo colorInfo)
        {
            //PointCollectionからMPolyline[]に変換
            int len = polylines.Length;
            // One MPolyline per PointCollection; each refers to its own unmanaged point block,
            // which the loop below builds.
            MPolyline[] mPolylines = new MPolyline[len];

            // Computed once and used both to size each block and to step the cursor from one point
            // to the next.
            int pointStructSize = Marshal.SizeOf(typeof(PointD));

            for (int i=0; i<len; i++)
            {
                PointCollection points = polylines[i];
                // A collection with 3 points gets a block of three PointD sizes, and each point is
                // copied field by field from its X and Y.
                IntPtr ptrPoints = Marshal.AllocHGlobal(pointStructSize * points.Count);
                // Keeps the block start because ptrPoints moves forward while writing. The saved
                // start is what MPolyline stores and what the finally block frees.
                IntPtr ptrPointsBackup = ptrPoints;

                foreach (Point p in points)
                {
                    // fDeleteOld is false because the block was just allocated and holds no
                    // earlier structure to release.
                    Marshal.StructureToPtr(new PointD { X = p.X, Y = p.Y}, ptrPoints, false);
                    ptrPoints += pointStructSize;
                }

                // NumOfPoints tells the native side how many PointD values sit at PtrPoints.
                mPolylines[i] = new MPolyline { NumOfPoints = points.Count, PtrPoints = ptrPointsBackup};
            }

            // The try begins only after every point block exists, so the finally block can free
            // every PtrPoints whatever happens during the native call or the layer copy.
            try
            {
                LayerInfo layersInfo;

                // Starts zeroed; the native call writes the layer count and the layer pointer back
                // through the ref.
                layersInfo = new LayerInfo();



                ImageBridge res = pickupSelectedImageDiffManager(
                                        NativeManager,
                                        prevPath,
                                        canvas_width,
                                        canvas_heigth,
                                        mPolylines,
                                        len,
                                        outputDirPath,
                                        colorInfo,
                                        ref layersInfo);
                // A zero or negative count returns null in place of the layer array, so callers
                // must check the second tuple element before using it.
                if (layersInfo.NumOfLayers <= 0)
                {
                    return (res, null);
                }

                Layer[] layers = new Layer[layersInfo.NumOfLayers];

                for (int i = 0; i < layersInfo.NumOfLayers; i++)
                {
                    // Layer i is read from LayersPtr plus i struct sizes, so for i = 2 the read
                    // starts two Layer sizes past the start of the buffer.
                    IntPtr ptr = layersInfo.LayersPtr + Marshal.SizeOf(typeof(Layer)) * i;
                    layers[i] = (Layer)Marshal.PtrToStructure(ptr, typeof(Layer));
                }

                // LayersPtr was written by the native call, so the buffer goes back through
                // FreeObj rather than FreeHGlobal. This happens only after every Layer has been
                // copied into the managed array.
                FreeObj(layersInfo.LayersPtr);

                return (res, layers);
            }
            finally
            {
                // Each polyline's point block is freed here on every exit path, after the native
                // call has returned.
                foreach (MPolyline mPoly in mPolylines)
                {
                    Marshal.FreeHGlobal(mPoly.PtrPoints);
                }
            }

        }

        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge opacityDiffImageDiffManager(
                        [In] IntPtr manager,
                        string prev_path,
                        string post_path,
                        [In] ColorInfo color,
                        float opacity);


        /// <summary>
        /// ２枚の画像から、透過画像を影響を作成する処理
        /// </summary>
        public ImageBridge OpacityDiffImage(
    string prevPath,
    string postPath,
    ColorInfo color,
    float opacity
    )
        {
            // Passes the handle, both paths, the colour and the opacity straight through; opacity
            // is not range-checked here.
            return opacityDiffImageDiffManager(NativeManager, prevPath, postPath, color, opacity);
        }

        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge opacityAndSizeChangeDiffImageDiffManager(
                                                        [In] IntPtr manager,
                                                        string prev_path,
                                                        string post_path,
                                                        [In]ColorInfo color,
                                                        [In] float opacity,
                                                        [In] TransformInfo transformInfo,
                                                        [In,Out]ref ImageBridge resized_prev
                                                        );

        /// <summary>
        /// The tuple holds the native result first and the resized previous image second.
        /// </summary>
        public (ImageBridge, ImageBridge) OpacityAndSizeChangeDiffImage(
            string prevPath,
            string postPath,
            ColorInfo color,
            float opacity,
            TransformInfo transformInfo
            )
        {
            // Starts as a default ImageBridge and is passed in and out, so after the call it holds
            // whatever the native side wrote for the resized previous image.
            ImageBridge ret = new ImageBridge();

            ImageBridge res = opacityAndSizeChangeDiffImageDiffManager(NativeManager, prevPath, postPath, color, opacity, transformInfo,ref ret);

            return (res, ret);
        }

        /// <summary>
        /// layerInfo is passed in only. storeInfo is passed in and out so the native side can
        /// update the position count and pointer that CreateStoredImage reads afterwards.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge createStoredImageDiffManager(
                                    [In] IntPtr manager,
                                    string prev_path,
                                    [In]double canvas_width,
                                    [In]double canvas_height,
                                    [In]ref LayerInfo layerInfo,
                                    [In, Out] ref StoreInfo storeInfo,
                                    bool is_fit
                                    );
        /// <summary>
        /// 透過画像を作成する処理
        /// </summary>
        /// <param name="prevPath">差分比較元の画像パス</param>
        /// <param name="canvas_width">キャンバス幅</param>
        /// <param name="canvas_heigth">キャンバス高さ</param>
        /// <param name="layers">選択したレイヤー</param>
        /// <param name="positions">以下のレイヤー群から選択したレイヤーの原点位置</param>
        /// <param name="is_fit">画像の元座標からそのまま位置を算出するかどうか</param>
        public (ImageBridge, PointD[]) CreateStoredImage(
                                    string prevPath,
                                    [In] double canvas_width,
                                    [In] double canvas_heigth,
                                    Layer[] layers,
                                    Point[] positions,
                                    bool is_fit
            )
        {
            System.Diagnostics.Trace.WriteLine("CreateStoredImage");

            int numOfLayers = layers.Length;
            int layerStructSize = Marshal.SizeOf(typeof(Layer));

            // Allocates one Layer-sized slot per selected layer, so with 4 layers the block holds
            // four Layer structs back to back.
            IntPtr ptrLayers = Marshal.AllocHGlobal(layerStructSize * numOfLayers);
            IntPtr ptrLayersBackup = ptrLayers;

            foreach (Layer layer in layers)
            {
                // Only Label is copied into each new Layer; every other field is sent with its
                // default value.
                Marshal.StructureToPtr(new Layer { Label = layer.Label }, ptrLayers, false);
                ptrLayers += layerStructSize;
            }

            // The layer block start goes into LayerInfo, and the finally block frees it through
            // layerInfo.LayersPtr.
            LayerInfo layerInfo = new LayerInfo { NumOfLayers = numOfLayers, LayersPtr = ptrLayersBackup };

            int numOfPositions = positions.Length;
            int pointStructSize = Marshal.SizeOf(typeof(PointD));

            // Positions are packed the same way as the layers, with each Point converted into a
            // PointD.
            IntPtr ptrPositions = Marshal.AllocHGlobal(pointStructSize * numOfPositions);
            IntPtr ptrPositionsBackup = ptrPositions;

            foreach (Point p in positions)
            {
                Marshal.StructureToPtr(new PointD { X = p.X, Y = p.Y }, ptrPositions, false);
                ptrPositions += pointStructSize;
            }

            StoreInfo storeInfo = new StoreInfo { NumOfPostions = numOfPositions, PostionsPtr = ptrPositionsBackup };
            // Sized from the count before the call, while the read loop below uses
            // storeInfo.NumOfPostions as it stands after the native call.
            PointD[] retPoints = new PointD[(storeInfo.NumOfPostions)];

            try
            {
                ImageBridge res = createStoredImageDiffManager(
                        NativeManager,
                        prevPath,
                        canvas_width,
                        canvas_heigth,
                        ref layerInfo,
                        ref storeInfo,
                        is_fit
                    );

                // Reads position i from PostionsPtr plus i PointD sizes, so the results are taken
                // from whatever block the struct points to after the call returns.
                for (int i = 0; i < storeInfo.NumOfPostions; i++)
                {
                    IntPtr ptr = storeInfo.PostionsPtr + Marshal.SizeOf(typeof(PointD)) * i;
                    retPoints[i] = (PointD)Marshal.PtrToStructure(ptr, typeof(PointD));
                }

                return (res, retPoints);
            }
            catch(Exception e)
            {
                System.Diagnostics.Trace.WriteLine("CreateStoredImage: "+e.Message);
                // Logs the message and rethrows to the caller; the finally block still frees both
                // blocks.
                throw e;
            }
            finally
            {
                // Frees through the struct fields rather than the saved local starts, so the
                // pointers as they stand after the call are the ones released.
                Marshal.FreeHGlobal(layerInfo.LayersPtr);
                Marshal.FreeHGlobal(storeInfo.PostionsPtr);
            }

        }

        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern ImageBridge forceLoadLocalImageDiffManager(
                                [In] IntPtr manager,
                                [In] string prev_path,
                                [In] string post_path,
                                [In] bool src_to_grayscale
                            );

        /// <summary>
        /// Asks the native manager to load both images with the given grayscale setting. The
        /// ImageBridge that the native call returns is discarded.
        /// </summary>
        public void ForceLoadLocalImage(string prev_path, string post_path,bool src_to_grayscale)
        {
            forceLoadLocalImageDiffManager(NativeManager, prev_path, post_path, src_to_grayscale);

        }

        /// <summary>
        /// Releases an object that the native side allocated; PickupSelectedLayerImage uses it to
        /// return the layer array.
        /// </summary>
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        extern static void FreeObj(
                                    IntPtr obj);
        [DllImport("LanreToCore.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void sizeAdjustmentImagesManager(
                                [In] IntPtr manager,
                                string prev_path,
                                string post_path,
                                [In, Out] ref ImageBridge resized_prev,
                                [In, Out] ref ImageBridge resized_post
                            );

        /// <summary>
        /// The native function returns nothing, so both results come back through the ref
        /// parameters. The tuple holds the resized prev image and then the resized post image.
        /// </summary>
        public   (ImageBridge, ImageBridge) SizeAdjustmentImage(
            string prevPath,
            string postPath
            )
        {
            System.Diagnostics.Trace.WriteLine("SizeAdjustmentImage");

            ImageBridge ret_prev = new ImageBridge();
            ImageBridge ret_post = new ImageBridge();

            sizeAdjustmentImagesManager(NativeManager, prevPath, postPath, ref ret_prev, ref ret_post);

            return (ret_prev, ret_post);
        }



        /// <summary>
        /// The finalizer and Dispose both end here, and the handle check means the native manager
        /// is released only once however many times this runs.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (NativeManager != IntPtr.Zero)
            {
                disposeImageDiffManager(NativeManager);
                // Zeroing the handle after release keeps a second Dispose, or the finalizer, from
                // passing a freed handle to disposeImageDiffManager.
                NativeManager = IntPtr.Zero;
            }
            // Only the explicit Dispose path suppresses finalization, because when called from the
            // finalizer there is nothing left to suppress.
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Hands a pointer back to the native side for release and always returns true, because the
        /// native call reports no status.
        /// </summary>
        public bool ReturnBackPtr(IntPtr ptr)
        {
            ReturnBackImagePtr(ptr);
            return true;
        }



    }
}
