/* Stand-in for Windows Installer's msi.dll (see README): the calls that SSRSeqDlgs and the setup host
 * make. Databases are read through Debian's libmsi. What Windows keeps in its registry about installed
 * products and patches is kept in the text file that MSI_STANDIN_REGISTRY names, one tab-separated line
 * each:
 *   product <code> <upgrade code> <version> <name> <install location> <local package> <installed features> <package features>
 *   patch <code> <local package>
 * Feature lists are comma-separated. */
#include <libmsi.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uintptr_t MSIHANDLE;

#define ERROR_SUCCESS 0
#define ERROR_OPEN_FAILED 110
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_HANDLE 6
#define ERROR_BAD_QUERY_SYNTAX 1615
#define ERROR_FUNCTION_FAILED 1627
#define ERROR_INSTALL_FAILURE 1603
#define ERROR_UNKNOWN_PRODUCT 1605
#define ERROR_UNKNOWN_PROPERTY 1608
#define ERROR_INSTALL_PACKAGE_OPEN_FAILED 1619
#define ERROR_UNKNOWN_PATCH 1647
#define ERROR_SUCCESS_REBOOT_REQUIRED 3010

/* ---- handles: index + 1 into a table of libmsi objects ---- */
#define MAX_HANDLES 4096
static GObject *handles[MAX_HANDLES];

static MSIHANDLE new_handle(gpointer obj)
{
    for (int i = 0; i < MAX_HANDLES; i++)
        if (!handles[i]) { handles[i] = obj; return (MSIHANDLE)(i + 1); }
    g_object_unref(obj);
    return 0;
}

static gpointer get_handle(MSIHANDLE h)
{
    return (h > 0 && h <= MAX_HANDLES) ? handles[h - 1] : NULL;
}

/* Windows' string rule: *size is the buffer's length in characters on entry, the string's on return. */
static unsigned copy_out(const char *value, char *buf, unsigned *size)
{
    unsigned len = (unsigned)strlen(value), room = *size;
    *size = len;
    if (!buf || len >= room) return ERROR_MORE_DATA;
    memcpy(buf, value, len + 1);
    return ERROR_SUCCESS;
}

static char *unix_path(const char *path)
{
    char *p = g_strdup(path);
    for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
    return p;
}

unsigned MsiOpenDatabase(const char *path, const char *persist, MSIHANDLE *db)
{
    char *p = unix_path(path);
    LibmsiDatabase *d = libmsi_database_new(p, LIBMSI_DB_FLAGS_READONLY, NULL, NULL);
    g_free(p);
    if (!d) return ERROR_OPEN_FAILED;
    *db = new_handle(d);
    return ERROR_SUCCESS;
}

MSIHANDLE MsiCreateRecord(unsigned count)
{
    return new_handle(libmsi_record_new(count));
}

unsigned MsiDatabaseOpenView(MSIHANDLE db, const char *query, MSIHANDLE *view)
{
    LibmsiDatabase *d = get_handle(db);
    if (!d) return ERROR_INVALID_HANDLE;
    LibmsiQuery *q = libmsi_query_new(d, query, NULL);
    if (!q) return ERROR_BAD_QUERY_SYNTAX;
    *view = new_handle(q);
    return ERROR_SUCCESS;
}

unsigned MsiViewExecute(MSIHANDLE view, MSIHANDLE rec)
{
    LibmsiQuery *q = get_handle(view);
    if (!q) return ERROR_INVALID_HANDLE;
    return libmsi_query_execute(q, get_handle(rec), NULL) ? ERROR_SUCCESS : ERROR_FUNCTION_FAILED;
}

unsigned MsiViewFetch(MSIHANDLE view, MSIHANDLE *rec)
{
    LibmsiQuery *q = get_handle(view);
    if (!q) return ERROR_INVALID_HANDLE;
    LibmsiRecord *r = libmsi_query_fetch(q, NULL);
    if (!r) return ERROR_NO_MORE_ITEMS;
    *rec = new_handle(r);
    return ERROR_SUCCESS;
}

unsigned MsiRecordGetString(MSIHANDLE rec, unsigned field, char *buf, unsigned *size)
{
    LibmsiRecord *r = get_handle(rec);
    if (!r) return ERROR_INVALID_HANDLE;
    char *value = libmsi_record_get_string(r, field);
    unsigned ret = copy_out(value ? value : "", buf, size);
    g_free(value);
    return ret;
}

unsigned MsiCloseHandle(MSIHANDLE h)
{
    gpointer obj = get_handle(h);
    if (!obj) return ERROR_INVALID_HANDLE;
    handles[h - 1] = NULL;
    g_object_unref(obj);
    return ERROR_SUCCESS;
}

/* ---- the registrations ---- */
enum { KIND, CODE, UPGRADE, VERSION, NAME, LOCATION, PACKAGE, INSTALLED, FEATURES, COLUMNS };

static GPtrArray *load(void)
{
    GPtrArray *rows = g_ptr_array_new_with_free_func((GDestroyNotify)g_strfreev);
    const char *file = getenv("MSI_STANDIN_REGISTRY");
    char *text = NULL;
    if (file && g_file_get_contents(file, &text, NULL, NULL)) {
        char **lines = g_strsplit(text, "\n", -1);
        for (char **l = lines; *l; l++) {
            char **cols = g_strsplit(g_strchomp(*l), "\t", COLUMNS);
            if (g_strv_length(cols) >= 3) g_ptr_array_add(rows, cols); else g_strfreev(cols);
        }
        g_strfreev(lines);
        g_free(text);
    }
    return rows;
}

static int save(GPtrArray *rows)
{
    const char *file = getenv("MSI_STANDIN_REGISTRY");
    GString *text = g_string_new("");
    for (guint i = 0; i < rows->len; i++) {
        char *line = g_strjoinv("\t", g_ptr_array_index(rows, i));
        g_string_append_printf(text, "%s\n", line);
        g_free(line);
    }
    int ok = file && g_file_set_contents(file, text->str, -1, NULL);
    g_string_free(text, TRUE);
    return ok;
}

static char **find(GPtrArray *rows, const char *kind, const char *code)
{
    for (guint i = 0; i < rows->len; i++) {
        char **cols = g_ptr_array_index(rows, i);
        if (!strcmp(cols[KIND], kind) && !g_ascii_strcasecmp(cols[CODE], code)) return cols;
    }
    return NULL;
}

static int in_list(const char *list, const char *item)
{
    char **items = g_strsplit(list ? list : "", ",", -1);
    int found = g_strv_contains((const char *const *)items, item);
    g_strfreev(items);
    return found;
}

unsigned MsiEnumRelatedProducts(const char *upgrade, unsigned reserved, unsigned index, char *product)
{
    GPtrArray *rows = load();
    unsigned ret = ERROR_NO_MORE_ITEMS;
    for (guint i = 0; i < rows->len; i++) {
        char **cols = g_ptr_array_index(rows, i);
        if (!strcmp(cols[KIND], "product") && g_strv_length(cols) == COLUMNS && !g_ascii_strcasecmp(cols[UPGRADE], upgrade) && index-- == 0) {
            strcpy(product, cols[CODE]);
            ret = ERROR_SUCCESS;
            break;
        }
    }
    g_ptr_array_free(rows, TRUE);
    return ret;
}

unsigned MsiGetProductInfo(const char *product, const char *property, char *buf, unsigned *size)
{
    GPtrArray *rows = load();
    char **p = find(rows, "product", product);
    unsigned ret = ERROR_UNKNOWN_PROPERTY;
    char *major = NULL;
    if (!p || g_strv_length(p) != COLUMNS) ret = ERROR_UNKNOWN_PRODUCT;
    else if (!strcmp(property, "VersionString")) ret = copy_out(p[VERSION], buf, size);
    else if (!strcmp(property, "VersionMajor")) ret = copy_out(major = g_strndup(p[VERSION], strcspn(p[VERSION], ".")), buf, size);
    else if (!strcmp(property, "InstalledProductName")) ret = copy_out(p[NAME], buf, size);
    else if (!strcmp(property, "InstallLocation")) ret = copy_out(p[LOCATION], buf, size);
    else if (!strcmp(property, "LocalPackage")) ret = copy_out(p[PACKAGE], buf, size);
    g_free(major);
    g_ptr_array_free(rows, TRUE);
    return ret;
}

int MsiQueryFeatureState(const char *product, const char *feature)
{
    GPtrArray *rows = load();
    char **p = find(rows, "product", product);
    int state = -1;
    if (p && g_strv_length(p) == COLUMNS && in_list(p[FEATURES], feature))
        state = in_list(p[INSTALLED], feature) ? 3 : 2;
    g_ptr_array_free(rows, TRUE);
    return state;
}

unsigned MsiGetPatchInfo(const char *patch, const char *attribute, char *buf, unsigned *size)
{
    GPtrArray *rows = load();
    char **p = find(rows, "patch", patch);
    unsigned ret = !p ? ERROR_UNKNOWN_PATCH : strcmp(attribute, "LocalPackage") ? ERROR_UNKNOWN_PROPERTY : copy_out(p[2], buf, size);
    g_ptr_array_free(rows, TRUE);
    return ret;
}

/* ---- installing ---- */
static char *query_all(LibmsiDatabase *db, const char *sql, LibmsiRecord *params, const char *sep)
{
    GString *out = g_string_new("");
    LibmsiQuery *q = libmsi_query_new(db, sql, NULL);
    LibmsiRecord *r;
    if (q && libmsi_query_execute(q, params, NULL)) {
        while ((r = libmsi_query_fetch(q, NULL))) {
            char *v = libmsi_record_get_string(r, 1);
            g_string_append_printf(out, "%s%s", out->len ? sep : "", v ? v : "");
            g_free(v);
            g_object_unref(r);
        }
    }
    if (q) g_object_unref(q);
    return g_string_free(out, FALSE);
}

static char *lookup(LibmsiDatabase *db, const char *sql, const char *name)
{
    LibmsiRecord *params = libmsi_record_new(1);
    libmsi_record_set_string(params, 1, name);
    char *value = query_all(db, sql, params, "");
    g_object_unref(params);
    return value;
}

static char *property(LibmsiDatabase *db, const char *name)
{
    return lookup(db, "SELECT `Value` FROM `Property` WHERE `Property` = ?", name);
}

/* NAME=value or NAME="value with spaces" from a command line; NULL when absent. */
static char *argument(const char *cmdline, const char *name)
{
    size_t n = strlen(name);
    for (const char *c = cmdline; (c = strstr(c, name)); c += n) {
        if ((c != cmdline && c[-1] != ' ') || c[n] != '=') continue;
        const char *v = c + n + 1;
        if (*v == '"') return g_strndup(v + 1, strcspn(v + 1, "\""));
        return g_strndup(v, strcspn(v, " "));
    }
    return NULL;
}

/* Every feature in list is one of the package's, or list is ALL. */
static int known_features(const char *list, const char *features)
{
    if (!list || !strcmp(list, "ALL")) return 1;
    char **items = g_strsplit(list, ",", -1);
    int ok = 1;
    for (char **i = items; *i; i++) ok = ok && in_list(features, *i);
    g_strfreev(items);
    return ok;
}

unsigned MsiInstallProduct(const char *package, const char *cmdline)
{
    char *path = unix_path(package);
    LibmsiDatabase *db = libmsi_database_new(path, LIBMSI_DB_FLAGS_READONLY, NULL, NULL);
    if (!db) { g_free(path); return ERROR_INSTALL_PACKAGE_OPEN_FAILED; }
    char *code = property(db, "ProductCode"), *features = query_all(db, "SELECT `Feature` FROM `Feature`", NULL, ",");
    char *dir = argument(cmdline, "INSTALLDIR"), *add = argument(cmdline, "ADDLOCAL"), *remove = argument(cmdline, "REMOVE");
    GPtrArray *rows = load();
    char **p = find(rows, "product", code);
    unsigned ret = ERROR_SUCCESS;

    if (remove && !strcmp(remove, "ALL")) {
        if (p) g_ptr_array_remove(rows, p); else ret = ERROR_UNKNOWN_PRODUCT;
    } else if (!known_features(add, features) || !known_features(remove, features)) {
        ret = ERROR_INSTALL_FAILURE;
    } else {
        char **row = g_new0(char *, COLUMNS + 1);
        row[KIND] = g_strdup("product");
        row[CODE] = g_strdup(code);
        row[UPGRADE] = property(db, "UpgradeCode");
        row[VERSION] = property(db, "ProductVersion");
        row[NAME] = property(db, "ProductName");
        row[LOCATION] = g_strdup(dir ? dir : p ? p[LOCATION] : "");
        row[PACKAGE] = g_strdup(package);
        row[FEATURES] = g_strdup(features);
        /* A new product without ADDLOCAL gets every feature; otherwise the installed ones change. */
        char **all = g_strsplit(features, ",", -1);
        GString *installed = g_string_new("");
        for (char **f = all; *f; f++) {
            int on = p ? in_list(p[INSTALLED], *f) : !add;
            if (add && (!strcmp(add, "ALL") || in_list(add, *f))) on = 1;
            if (remove && in_list(remove, *f)) on = 0;
            if (on) g_string_append_printf(installed, "%s%s", installed->len ? "," : "", *f);
        }
        row[INSTALLED] = g_string_free(installed, FALSE);
        g_strfreev(all);
        if (p) g_ptr_array_remove(rows, p);
        g_ptr_array_add(rows, row);
    }
    if (ret == ERROR_SUCCESS && !save(rows)) ret = ERROR_INSTALL_FAILURE;
    /* A package that schedules a restart succeeds with 3010 under REBOOT=ReallySuppress. */
    char *reboot = lookup(db, "SELECT `Action` FROM `InstallExecuteSequence` WHERE `Action` = ?", "ScheduleReboot");
    if (ret == ERROR_SUCCESS && *reboot) ret = ERROR_SUCCESS_REBOOT_REQUIRED;
    g_free(reboot);
    g_ptr_array_free(rows, TRUE);
    g_free(code); g_free(features); g_free(dir); g_free(add); g_free(remove); g_free(path);
    g_object_unref(db);
    return ret;
}
