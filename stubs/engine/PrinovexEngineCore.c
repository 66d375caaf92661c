/*
 * Stand-in for PrinovexEngineCore.dll, the native converter that 002_PrinovexModel's
 * GSPDFConverter and TIFFConverter P/Invoke. PDF pages are counted, sized and rendered to PNG
 * through Ghostscript's library (libgs); TIFF pages are read and written through libtiff.
 * Each converter keeps a page cursor: every save renders the next page. A PDF's page size is
 * that of the page the next save renders; a TIFF's moves on to the next page at each call.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <unistd.h>
#include <ghostscript/iapi.h>
#include <ghostscript/ierrors.h>
#include <tiffio.h>
#include "pngio.h"

typedef struct { int width, height; } MSize;

typedef struct {
    char *path;
    int pages;
    int cursor;
    int size_cursor;
    TIFF *tif;
} Converter;

typedef struct { char *buf; int size, len; } Capture;

static int gs_stdout(void *handle, const char *str, int len)
{
    Capture *cap = handle;
    int n = len < cap->size - 1 - cap->len ? len : cap->size - 1 - cap->len;
    memcpy(cap->buf + cap->len, str, n);
    cap->len += n;
    cap->buf[cap->len] = 0;
    return len;
}

static int gs_stderr(void *handle, const char *str, int len)
{
    return fwrite(str, 1, len, stderr);
}

/* Runs one Ghostscript instance with the given arguments; its output goes into out. */
static int gs_run(int argc, char **argv, char *out, int out_size)
{
    void *inst = NULL;
    char none[1];
    Capture cap = { out ? out : none, out ? out_size : 1, 0 };
    cap.buf[0] = 0;
    if (gsapi_new_instance(&inst, &cap) < 0) return 0;
    gsapi_set_arg_encoding(inst, GS_ARG_ENCODING_UTF8);
    gsapi_set_stdio(inst, NULL, gs_stdout, gs_stderr);
    int code = gsapi_init_with_args(inst, argc, argv);
    int code1 = gsapi_exit(inst);
    if (code == 0 || code == gs_error_Quit) code = code1;
    gsapi_delete_instance(inst);
    return code == 0 || code == gs_error_Quit;
}

/* Runs a PostScript query on the PDF (InputFile names it) and returns what it prints. */
static int gs_query(const char *pdf, const char *ps, char *out, int out_size)
{
    char input[4096];
    snprintf(input, sizeof input, "-sInputFile=%s", pdf);
    char *argv[] = { "gs", "-q", "-dNODISPLAY", "-dNOSAFER", input, "-c", (char *)ps };
    return gs_run(7, argv, out, out_size);
}

void initializeGSEngine(void) {}
void finalizeGSEngine(void) {}

void *createGSPDFConverter(void)
{
    return calloc(1, sizeof(Converter));
}

void finalizeGSPDFConverter(Converter *c)
{
    free(c->path);
    c->path = NULL;
    c->pages = c->cursor = c->size_cursor = 0;
}

void disposeGSPDFConverter(Converter *c)
{
    finalizeGSPDFConverter(c);
    free(c);
}

int initializeGSPDFConverter(Converter *c, const char *pdf_path)
{
    char out[64], buf[4096];
    finalizeGSPDFConverter(c);
    c->path = strdup(host_path(pdf_path, buf, sizeof buf));
    c->pages = -1;
    if (!gs_query(c->path, "InputFile (r) file runpdfbegin pdfpagecount = quit", out, sizeof out)) return 0;
    return sscanf(out, "%d", &c->pages) == 1;
}

int getNumOfPagesFromGSPDFConverter(Converter *c)
{
    return c->pages;
}

/* The MediaBox of the page at the cursor, in points. */
MSize getPageSizeFromGSPDFConverter(Converter *c)
{
    MSize size = { 0, 0 };
    char ps[128], out[256];
    double x0, y0, x1, y1;
    snprintf(ps, sizeof ps, "InputFile (r) file runpdfbegin %d pdfgetpage /MediaBox pget pop == quit", c->cursor + 1);
    if (gs_query(c->path, ps, out, sizeof out) && sscanf(out, "[%lf %lf %lf %lf]", &x0, &y0, &x1, &y1) == 4) {
        size.width = (int)(x1 - x0 + 0.5);
        size.height = (int)(y1 - y0 + 0.5);
    }
    return size;
}

/* A page object is the page number plus one, so it is never zero. */
void *loadPageFromGSPDFConverter(Converter *c, int page)
{
    return page >= 0 && page < c->pages ? (void *)(intptr_t)(page + 1) : NULL;
}

void disposePageObjFromGSPDFConverter(Converter *c, void *page_obj) {}

/*
 * Renders the page named by page_obj, or else the page at the cursor, to a PNG. With a dpi
 * it renders at that resolution; with dpi 0 it fits the page into size, in pixels.
 */
int savePage2ImageFromGSPDFConverter(Converter *c, void *page_obj, MSize size, const char *out_fname, int selected_dpi)
{
    int page = page_obj ? (int)(intptr_t)page_obj - 1 : c->cursor;
    if (page < 0 || page >= c->pages) return 0;
    c->cursor = page + 1;

    char first[32], last[32], output[4096], res[32], geometry[32];
    snprintf(first, sizeof first, "-dFirstPage=%d", page + 1);
    snprintf(last, sizeof last, "-dLastPage=%d", page + 1);
    char buf[4096];
    snprintf(output, sizeof output, "-sOutputFile=%s", host_path(out_fname, buf, sizeof buf));
    char *argv[16] = { "gs", "-q", "-dNOPAUSE", "-dBATCH", "-dSAFER", "-sDEVICE=png16m", first, last, output };
    int argc = 9;
    if (selected_dpi > 0 || size.width <= 0 || size.height <= 0) {
        snprintf(res, sizeof res, "-r%d", selected_dpi > 0 ? selected_dpi : 72);
        argv[argc++] = res;
    } else {
        snprintf(geometry, sizeof geometry, "-g%dx%d", size.width, size.height);
        argv[argc++] = geometry;
        argv[argc++] = "-dFIXEDMEDIA";
        argv[argc++] = "-dPDFFitPage";
    }
    argv[argc++] = c->path;
    return gs_run(argc, argv, NULL, 0) && access(buf, F_OK) == 0;
}

/* The Ghostscript version, e.g. "10.00.0"; the caller frees the string. */
char *getVersionGSPDFConverter(void)
{
    gsapi_revision_t rev;
    char version[32] = "";
    if (gsapi_revision(&rev, sizeof rev) == 0)
        snprintf(version, sizeof version, "%ld.%02ld.%ld", rev.revision / 1000, rev.revision % 1000 / 10, rev.revision % 10);
    return strdup(version);
}

void *createTIFFConverter(void)
{
    return calloc(1, sizeof(Converter));
}

void finalizeTIFFConverter(Converter *c)
{
    if (c->tif) TIFFClose(c->tif);
    c->tif = NULL;
    finalizeGSPDFConverter(c);
}

void disposeTIFFConverter(Converter *c)
{
    finalizeTIFFConverter(c);
    free(c);
}

/* A path that does not exist yet is kept for writing, with no pages. */
void initializeTIFFConverter(Converter *c, const char *tiff_path)
{
    finalizeTIFFConverter(c);
    char buf[4096];
    c->path = strdup(host_path(tiff_path, buf, sizeof buf));
    if (access(c->path, F_OK) == 0) c->tif = TIFFOpen(c->path, "r");
    c->pages = c->tif ? TIFFNumberOfDirectories(c->tif) : 0;
}

int getNumOfPagesFromTIFFConverter(Converter *c)
{
    return c->pages;
}

/* The next page's size, in pixels: one page a call, in order. */
MSize getPageSizeFromTIFFConverter(Converter *c)
{
    MSize size = { 0, 0 };
    uint32_t w, h;
    if (c->size_cursor < c->pages && TIFFSetDirectory(c->tif, c->size_cursor++)
        && TIFFGetField(c->tif, TIFFTAG_IMAGEWIDTH, &w) && TIFFGetField(c->tif, TIFFTAG_IMAGELENGTH, &h)) {
        size.width = w;
        size.height = h;
    }
    return size;
}

/* Writes the page at the cursor to a PNG at its own size, and moves the cursor on. */
int savePage2ImageFromTIFFConverter(Converter *c, void *page_obj, MSize size, const char *out_fname)
{
    uint32_t w, h;
    if (c->cursor >= c->pages || !TIFFSetDirectory(c->tif, c->cursor++)) return 0;
    TIFFGetField(c->tif, TIFFTAG_IMAGEWIDTH, &w);
    TIFFGetField(c->tif, TIFFTAG_IMAGELENGTH, &h);
    uint32_t *raster = _TIFFmalloc((tmsize_t)w * h * 4);
    int ok = TIFFReadRGBAImageOriented(c->tif, w, h, raster, ORIENTATION_TOPLEFT, 0);
    if (ok) {
        unsigned char *p = (unsigned char *)raster;
        for (size_t i = 0; i < (size_t)w * h; i++, p += 4) {
            uint32_t v = raster[i];
            p[0] = TIFFGetR(v); p[1] = TIFFGetG(v); p[2] = TIFFGetB(v); p[3] = TIFFGetA(v);
        }
        ok = png_save(out_fname, w, h, (unsigned char *)raster, w * 4);
    }
    _TIFFfree(raster);
    return ok;
}

/*
 * Writes the PNGs {i}.png (or {i}s.png, a page on one side only) in image_path, i from 0 to
 * image_count - 1, as the RGB pages of one TIFF.
 */
int saveImages2TIFFFromTIFFConverter(Converter *c, const char *tiff_path, const char *image_path, int image_count)
{
    char buf[4096], dir[4096];
    TIFF *out = TIFFOpen(host_path(tiff_path, buf, sizeof buf), "w");
    if (!out) return 0;
    image_path = host_path(image_path, dir, sizeof dir);
    int ok = 1;
    for (int i = 0; ok && i < image_count; i++) {
        char path[4096];
        snprintf(path, sizeof path, "%s/%d.png", image_path, i);
        if (access(path, F_OK) != 0) snprintf(path, sizeof path, "%s/%ds.png", image_path, i);
        Bitmap *bmp = png_load(path);
        if (!bmp) { ok = 0; break; }
        TIFFSetField(out, TIFFTAG_IMAGEWIDTH, bmp->width);
        TIFFSetField(out, TIFFTAG_IMAGELENGTH, bmp->height);
        TIFFSetField(out, TIFFTAG_BITSPERSAMPLE, 8);
        TIFFSetField(out, TIFFTAG_SAMPLESPERPIXEL, 3);
        TIFFSetField(out, TIFFTAG_PHOTOMETRIC, PHOTOMETRIC_RGB);
        TIFFSetField(out, TIFFTAG_PLANARCONFIG, PLANARCONFIG_CONTIG);
        TIFFSetField(out, TIFFTAG_COMPRESSION, COMPRESSION_LZW);
        TIFFSetField(out, TIFFTAG_ROWSPERSTRIP, TIFFDefaultStripSize(out, 0));
        TIFFSetField(out, TIFFTAG_SUBFILETYPE, FILETYPE_PAGE);
        TIFFSetField(out, TIFFTAG_PAGENUMBER, i, image_count);
        unsigned char *row = malloc((size_t)bmp->width * 3);
        for (int y = 0; ok && y < bmp->height; y++) {
            const unsigned char *p = bmp->rgba + (size_t)y * bmp->width * 4;
            /* Alpha is flattened onto white. */
            for (int x = 0; x < bmp->width; x++, p += 4)
                for (int k = 0; k < 3; k++)
                    row[x * 3 + k] = (p[k] * p[3] + 255 * (255 - p[3])) / 255;
            ok = TIFFWriteScanline(out, row, y, 0) >= 0;
        }
        free(row);
        bitmap_free(bmp);
        ok = ok && TIFFWriteDirectory(out);
    }
    TIFFClose(out);
    return ok;
}
