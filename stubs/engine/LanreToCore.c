/*
 * Stand-in for LanreToCore.dll, the image-diff engine that 002_PrinovexModel's ImageDiffManager
 * P/Invokes, and for gdi32.dll's DeleteObject, which frees the bitmaps it returns. The engine
 * itself is not rebuilt: every diff call, correction variants included, returns the plain pixel
 * difference of the two page images at the size of the before image. A pixel is ink when its
 * grey level (transparent counted as white) is below 128; ink on the before page only takes the
 * before colour, on the after page only the after colour, on both the grey of the base colour
 * (1 - org_alpha), and the rest is white. A bitmap handle is a Bitmap (pngio.h).
 */
#include <stdint.h>
#include "pngio.h"

typedef struct { int width, height; } MSize;
typedef struct { int width, height; Bitmap *hbitmap; } ImageBridge;
typedef struct { int r, g, b; } RGB;
typedef struct { RGB prev, post; double org_alpha; } ColorInfo;
typedef struct { int x, y; MSize scaled_size; float angle; } TransformInfo;
typedef struct {
    unsigned char use_blur, details_diff, full_cover;
    int cover_level;
    MSize kernel_size;
    float option_threshold;
} DiffInfo;
typedef struct { double x, y; } PointD;
typedef struct { int x0, y0, x1, y1; } MRect;
typedef struct { int num_of_points; PointD *points; } MPolyline;
typedef struct { int label; ImageBridge image; } Layer;
typedef struct { int num_of_layers; Layer *layers; } LayerInfo;
typedef struct { int num_of_positions; PointD *positions; } StoreInfo;

static ImageBridge bridge(Bitmap *bmp)
{
    ImageBridge result = { bmp ? bmp->width : 0, bmp ? bmp->height : 0, bmp };
    return result;
}

static int ink(const unsigned char *p)
{
    int grey = (p[0] * 299 + p[1] * 587 + p[2] * 114) / 1000;
    return 255 - (255 - grey) * p[3] / 255 < 128;
}

static Bitmap *plain_diff(const Bitmap *prev, const Bitmap *post, const ColorInfo *color, float opacity)
{
    Bitmap *out = bitmap_new(prev->width, prev->height);
    int base = (int)((1.0 - color->org_alpha) * 255 + 0.5);
    RGB common = { base, base, base }, white = { 255, 255, 255 };
    int alpha = (int)((opacity < 0 ? 0 : opacity > 1 ? 1 : opacity) * 255 + 0.5);
    for (int y = 0; y < prev->height; y++)
        for (int x = 0; x < prev->width; x++) {
            size_t i = (size_t)y * prev->width + x;
            int a = ink(prev->rgba + i * 4);
            int b = x < post->width && y < post->height && ink(post->rgba + ((size_t)y * post->width + x) * 4);
            const RGB *c = a && b ? &common : a ? &color->prev : b ? &color->post : &white;
            unsigned char *d = out->rgba + i * 4;
            d[0] = c->r; d[1] = c->g; d[2] = c->b; d[3] = alpha;
        }
    return out;
}

static Bitmap *scaled(const Bitmap *src, int width, int height)
{
    Bitmap *out = bitmap_new(width, height);
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
            memcpy(out->rgba + ((size_t)y * width + x) * 4,
                   src->rgba + ((size_t)(y * (int64_t)src->height / height) * src->width + x * (int64_t)src->width / width) * 4, 4);
    return out;
}

static Bitmap *cropped(const Bitmap *src, int x0, int y0, int x1, int y1)
{
    x0 = x0 < 0 ? 0 : x0; y0 = y0 < 0 ? 0 : y0;
    x1 = x1 > src->width ? src->width : x1; y1 = y1 > src->height ? src->height : y1;
    if (x1 <= x0 || y1 <= y0) return NULL;
    Bitmap *out = bitmap_new(x1 - x0, y1 - y0);
    for (int y = y0; y < y1; y++)
        memcpy(out->rgba + (size_t)(y - y0) * out->width * 4, src->rgba + ((size_t)y * src->width + x0) * 4, (size_t)out->width * 4);
    return out;
}

static ImageBridge diff_files(const char *prev_path, const char *post_path, const ColorInfo *color, MSize *prev_size, float opacity)
{
    ImageBridge result = { 0, 0, NULL };
    Bitmap *prev = png_load(prev_path), *post = png_load(post_path);
    if (prev && post) {
        result = bridge(plain_diff(prev, post, color, opacity));
        if (prev_size) { prev_size->width = prev->width; prev_size->height = prev->height; }
    }
    bitmap_free(prev);
    bitmap_free(post);
    return result;
}

int DeleteObject(void *obj)
{
    bitmap_free(obj);
    return 1;
}

void ReturnBackImagePtr(void *obj)
{
    bitmap_free(obj);
}

void FreeObj(void *obj)
{
    free(obj);
}

void initializeImageDiffEngine(const char *working_dir_root_path) {}
void finalizeImageDiffEngine(void) {}

void *createImageDiffManager(void)
{
    return calloc(1, 1);
}

void disposeImageDiffManager(void *obj)
{
    free(obj);
}

ImageBridge updateDiffImageImageDiffManager(void *obj, const char *prev_path, const char *post_path, ColorInfo color,
    TransformInfo transform, DiffInfo diff, int src_to_grayscale, int force_image_load, MSize *prev_size)
{
    return diff_files(prev_path, post_path, &color, prev_size, 1);
}

ImageBridge updateDiffImageWithAutoScalingPerspectiveImageDiffManager(void *obj, const char *prev_path, const char *post_path,
    ColorInfo color, TransformInfo transform, DiffInfo diff, int src_to_grayscale, int force_image_load, MSize *prev_size,
    double match_par)
{
    return diff_files(prev_path, post_path, &color, prev_size, 1);
}

ImageBridge updateDiffImageWithAutoScalingLinearImageDiffManager(void *obj, const char *prev_path, const char *post_path,
    const PointD *prev_point, const PointD *post_point, ColorInfo color, TransformInfo transform, DiffInfo diff,
    int src_to_grayscale, int force_image_load, MSize *prev_size)
{
    return diff_files(prev_path, post_path, &color, prev_size, 1);
}

ImageBridge updateDiffImageWithSubLayerPerspectiveImageDiffManager(void *obj, const char *prev_path, const char *post_path,
    ColorInfo color, TransformInfo transform, DiffInfo diff, int src_to_grayscale, int force_image_load, MSize *prev_size)
{
    return diff_files(prev_path, post_path, &color, prev_size, 1);
}

ImageBridge UpdateDiffImageWithSubLayer2ImageDiffManager(void *obj, const char *prev_path, const char *post_path,
    ColorInfo color, TransformInfo transform, DiffInfo diff, int src_to_grayscale, int force_image_load, MSize *prev_size)
{
    return diff_files(prev_path, post_path, &color, prev_size, 1);
}

ImageBridge updateDiffImageWithSubLayerPerspectiveUserImageDiffManager(void *obj, const char *prev_path, const char *post_path,
    const MRect *rects, int rects_size, ColorInfo color, TransformInfo transform, DiffInfo diff, int src_to_grayscale,
    int force_image_load, MSize *prev_size)
{
    return diff_files(prev_path, post_path, &color, prev_size, 1);
}

ImageBridge updateDiffImageWithSubLayer2UserImageDiffManager(void *obj, const char *prev_path, const char *post_path,
    const MRect *rects, int rects_size, ColorInfo color, TransformInfo transform, DiffInfo diff, int src_to_grayscale,
    int force_image_load, MSize *prev_size)
{
    return diff_files(prev_path, post_path, &color, prev_size, 1);
}

ImageBridge diffWithTransform_ImageDiffEngine(void *obj, const char *prev_path, const char *post_path, ColorInfo color,
    TransformInfo transform, DiffInfo diff, int force_image_load)
{
    return diff_files(prev_path, post_path, &color, NULL, 1);
}

int marshallTestImageDiffManager(void *obj, const int *number, int size, const MRect *r, int r_size)
{
    return 1;
}

/* The plain difference with every pixel at the given opacity (0 to 1). */
ImageBridge opacityDiffImageDiffManager(void *manager, const char *prev_path, const char *post_path, ColorInfo color, float opacity)
{
    return diff_files(prev_path, post_path, &color, NULL, opacity);
}

/* The before image scaled to transformInfo's size (when set) in resized_prev, and its opacity difference. */
ImageBridge opacityAndSizeChangeDiffImageDiffManager(void *manager, const char *prev_path, const char *post_path, ColorInfo color,
    float opacity, TransformInfo transform, ImageBridge *resized_prev)
{
    ImageBridge result = { 0, 0, NULL };
    Bitmap *prev = png_load(prev_path), *post = png_load(post_path);
    if (prev && post) {
        MSize s = transform.scaled_size;
        Bitmap *resized = s.width > 0 && s.height > 0 ? scaled(prev, s.width, s.height) : scaled(prev, prev->width, prev->height);
        result = bridge(plain_diff(resized, post, &color, opacity));
        *resized_prev = bridge(resized);
    }
    bitmap_free(prev);
    bitmap_free(post);
    return result;
}

/* Loads both images and returns no bitmap. */
ImageBridge forceLoadLocalImageDiffManager(void *manager, const char *prev_path, const char *post_path, int src_to_grayscale)
{
    ImageBridge result = { 0, 0, NULL };
    bitmap_free(png_load(prev_path));
    bitmap_free(png_load(post_path));
    return result;
}

/* The before image as it is, and the after image scaled to its size. */
void sizeAdjustmentImagesManager(void *manager, const char *prev_path, const char *post_path, ImageBridge *resized_prev, ImageBridge *resized_post)
{
    Bitmap *prev = png_load(prev_path), *post = png_load(post_path);
    if (prev && post) {
        *resized_prev = bridge(prev);
        *resized_post = bridge(scaled(post, prev->width, prev->height));
        prev = NULL;
    }
    bitmap_free(prev);
    bitmap_free(post);
}

/*
 * The source image, and one layer for each polyline (label = its index) holding the source cut
 * to the polyline's bounding box; canvas coordinates are scaled to the image.
 */
ImageBridge pickupSelectedImageDiffManager(void *manager, const char *src_path, double canvas_width, double canvas_height,
    const MPolyline *polylines, int polylines_count, const char *output_dir_path, ColorInfo color, LayerInfo *output_layer_info)
{
    Bitmap *src = png_load(src_path);
    output_layer_info->num_of_layers = 0;
    output_layer_info->layers = NULL;
    if (!src || canvas_width <= 0 || canvas_height <= 0) return bridge(src);
    double sx = src->width / canvas_width, sy = src->height / canvas_height;
    Layer *layers = calloc(polylines_count > 0 ? polylines_count : 1, sizeof(Layer));
    for (int i = 0; i < polylines_count; i++) {
        const MPolyline *line = &polylines[i];
        if (line->num_of_points <= 0) continue;
        double x0 = line->points[0].x, y0 = line->points[0].y, x1 = x0, y1 = y0;
        for (int k = 1; k < line->num_of_points; k++) {
            const PointD *p = &line->points[k];
            x0 = p->x < x0 ? p->x : x0; y0 = p->y < y0 ? p->y : y0;
            x1 = p->x > x1 ? p->x : x1; y1 = p->y > y1 ? p->y : y1;
        }
        Bitmap *cut = cropped(src, (int)(x0 * sx), (int)(y0 * sy), (int)(x1 * sx + 0.5), (int)(y1 * sy + 0.5));
        if (!cut) continue;
        layers[output_layer_info->num_of_layers].label = i;
        layers[output_layer_info->num_of_layers++].image = bridge(cut);
    }
    output_layer_info->layers = layers;
    return bridge(src);
}

/* The before image as it is; the positions are left as passed. */
ImageBridge createStoredImageDiffManager(void *manager, const char *prev_path, double canvas_width, double canvas_height,
    const LayerInfo *layer_info, StoreInfo *store_info, int is_fit)
{
    return bridge(png_load(prev_path));
}

/* Rotates the image file in place clockwise: 0 by 90 degrees, 1 by 180, 2 by 270, 3 not at all. */
unsigned char ImageDiff_rotateImage(const char *src_path, int rotate_type)
{
    Bitmap *src = png_load(src_path);
    if (!src) return 0;
    int w = src->width, h = src->height;
    Bitmap *out = rotate_type == 0 || rotate_type == 2 ? bitmap_new(h, w) : bitmap_new(w, h);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            int dx = x, dy = y;
            if (rotate_type == 0) { dx = h - 1 - y; dy = x; }
            else if (rotate_type == 1) { dx = w - 1 - x; dy = h - 1 - y; }
            else if (rotate_type == 2) { dx = y; dy = w - 1 - x; }
            memcpy(out->rgba + ((size_t)dy * out->width + dx) * 4, src->rgba + ((size_t)y * w + x) * 4, 4);
        }
    int ok = png_save(src_path, out->width, out->height, out->rgba, out->width * 4);
    bitmap_free(src);
    bitmap_free(out);
    return ok;
}

static void paste(Bitmap *dst, const Bitmap *src, int left, int top)
{
    for (int y = 0; y < src->height; y++)
        for (int x = 0; x < src->width; x++)
            if (left + x >= 0 && left + x < dst->width && top + y >= 0 && top + y < dst->height)
                memcpy(dst->rgba + ((size_t)(top + y) * dst->width + left + x) * 4, src->rgba + ((size_t)y * src->width + x) * 4, 4);
}

/* Copies the image src_path1 at (x1, y1) and src_path2 at (x2, y2) onto the image src_path, in place. */
unsigned char ImageDiff_addImage(const char *src_path, const char *src_path1, const char *src_path2, int x1, int y1, int x2, int y2)
{
    Bitmap *dst = png_load(src_path), *a = png_load(src_path1), *b = png_load(src_path2);
    int ok = dst && a && b;
    if (ok) {
        paste(dst, a, x1, y1);
        paste(dst, b, x2, y2);
        ok = png_save(src_path, dst->width, dst->height, dst->rgba, dst->width * 4);
    }
    bitmap_free(dst);
    bitmap_free(a);
    bitmap_free(b);
    return ok;
}
