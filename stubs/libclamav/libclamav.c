/* Stand-in for the custom libclamav.dll that the scanner binds by ordinal: it exports the
 * ordinals #44284, #44275 and #30 as symbol names and hands the work on to Debian's libclamav
 * and libfreshclam. */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <clamav.h>

struct optstruct;
extern struct optstruct *optparse(const char *cfgfile, int argc, char **argv, int verbose,
                                  int toolmask, int ignore, struct optstruct *oldopts);

struct optstruct *stub_optparse(const char *cfgfile, int argc, char **argv, int verbose,
                                int toolmask, int ignore, struct optstruct *oldopts) __asm__("\"#44284\"");
int stub_safe_open(const char *path, int flags) __asm__("\"#44275\"");
int stub_scandesc(int desc, unsigned long *scanned, unsigned int scanoptions,
                  const char *report_dir, const char *report_name) __asm__("\"#30\"");

struct optstruct *stub_optparse(const char *cfgfile, int argc, char **argv, int verbose,
                                int toolmask, int ignore, struct optstruct *oldopts)
{
    return optparse(cfgfile, argc, argv, verbose, toolmask, ignore, oldopts);
}

/* The flags are Windows' _O_BINARY (0x8000), which means nothing here. */
int stub_safe_open(const char *path, int flags)
{
    (void)flags;
    return open(path, O_RDONLY);
}

/* Scans desc with the database in CLAMAV_DB_DIR (else libclamav's default) and writes the verdict
 * as one line into report_dir + report_name. */
int stub_scandesc(int desc, unsigned long *scanned, unsigned int scanoptions,
                  const char *report_dir, const char *report_name)
{
    struct cl_scan_options options = {0};
    struct cl_engine *engine = NULL;
    const char *db = getenv("CLAMAV_DB_DIR");
    const char *virname = NULL;
    unsigned long count = 0;
    unsigned int sigs = 0;
    cl_error_t ret = cl_init(CL_INIT_DEFAULT);

    if (ret == CL_SUCCESS) {
        engine = cl_engine_new();
        ret = engine ? cl_load(db ? db : cl_retdbdir(), engine, &sigs, CL_DB_STDOPT) : CL_EMEM;
    }
    if (ret == CL_SUCCESS)
        ret = cl_engine_compile(engine);
    if (ret == CL_SUCCESS) {
        if (scanoptions & 0x20)
            options.parse |= CL_SCAN_PARSE_PE;
        ret = cl_scandesc(desc, NULL, &virname, &count, engine, &options);
        if (scanned)
            *scanned += count;
    }

    char *report = malloc(strlen(report_dir) + strlen(report_name) + 1);
    strcat(strcpy(report, report_dir), report_name);
    for (char *c = report; *c; c++)
        if (*c == '\\')
            *c = '/';
    FILE *out = fopen(report, "w");
    free(report);
    if (out) {
        if (ret == CL_CLEAN)
            fprintf(out, "OK\n");
        else if (ret == CL_VIRUS)
            fprintf(out, "%s FOUND\n", virname);
        else
            fprintf(out, "ERROR: %s\n", cl_strerror(ret));
        fclose(out);
    }
    if (engine)
        cl_engine_free(engine);
    return ret;
}
