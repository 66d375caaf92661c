/* PNG reading and writing (libpng), included by the two engine stand-ins. */
#ifndef PNGIO_H
#define PNGIO_H
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <png.h>

/* The program builds Windows paths; here their backslashes become '/'. */
static const char *host_path(const char *path, char *buf, size_t size)
{
    if (!path) return NULL;
    snprintf(buf, size, "%s", path);
    for (char *p = buf; *p; p++) if (*p == '\\') *p = '/';
    return buf;
}

/* An RGBA image, 4 bytes a pixel, rows top to bottom. */
typedef struct { int width, height; unsigned char *rgba; } Bitmap;

static Bitmap *bitmap_new(int width, int height)
{
    Bitmap *bmp = malloc(sizeof(Bitmap));
    bmp->width = width;
    bmp->height = height;
    bmp->rgba = calloc((size_t)width * height, 4);
    return bmp;
}

static void bitmap_free(Bitmap *bmp)
{
    if (bmp) { free(bmp->rgba); free(bmp); }
}

static Bitmap *png_load(const char *path)
{
    png_image image;
    memset(&image, 0, sizeof image);
    image.version = PNG_IMAGE_VERSION;
    char buf[4096];
    if (!path || !png_image_begin_read_from_file(&image, host_path(path, buf, sizeof buf))) return NULL;
    image.format = PNG_FORMAT_RGBA;
    Bitmap *bmp = bitmap_new(image.width, image.height);
    if (!png_image_finish_read(&image, NULL, bmp->rgba, 0, NULL)) { bitmap_free(bmp); return NULL; }
    return bmp;
}

static int png_save(const char *path, int width, int height, const unsigned char *rgba, int stride)
{
    png_image image;
    memset(&image, 0, sizeof image);
    image.version = PNG_IMAGE_VERSION;
    image.width = width;
    image.height = height;
    image.format = PNG_FORMAT_RGBA;
    char buf[4096];
    return png_image_write_to_file(&image, host_path(path, buf, sizeof buf), 0, rgba, stride, NULL) != 0;
}

#endif
