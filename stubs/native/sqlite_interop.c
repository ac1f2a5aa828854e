/*
 * Stand-in for the native SQLite.Interop.dll that System.Data.SQLite loads. The packaged native
 * library is not built for Linux on every processor, so this small library exports the
 * "*_interop" and "interop_*" entry points that the managed provider calls and hands each one on
 * to the system's libsqlite3; the plain sqlite3_* entry points resolve through libsqlite3 itself.
 * Built by stubs/Stubs.csproj with: gcc -shared -fPIC sqlite_interop.c -lsqlite3
 */
#include <string.h>
#include <sqlite3.h>

static int length(const void *p) { return p ? (int)strlen((const char *)p) : 0; }

/* The EF6 provider's INSERT statements read the row count through this SQL function. */
static void last_rows_affected(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    sqlite3_result_int(ctx, sqlite3_changes(sqlite3_context_db_handle(ctx)));
}

int sqlite3_open_interop(const char *filename, const char *vfsName, int flags, int extFuncs, sqlite3 **ppdb)
{
    int rc = sqlite3_open_v2(filename, ppdb, flags, vfsName);
    if (rc == SQLITE_OK)
        rc = sqlite3_create_function(*ppdb, "last_rows_affected", 0, SQLITE_UTF8, 0, last_rows_affected, 0, 0);
    return rc;
}

int sqlite3_open16_interop(const char *filename, const char *vfsName, int flags, int extFuncs, sqlite3 **ppdb)
{
    return sqlite3_open_interop(filename, vfsName, flags, extFuncs, ppdb);
}

int sqlite3_close_interop(sqlite3 *db) { return sqlite3_close_v2(db); }

const char *sqlite3_errmsg_interop(sqlite3 *db, int *len)
{
    const char *msg = sqlite3_errmsg(db);
    *len = length(msg);
    return msg;
}

int sqlite3_prepare_interop(sqlite3 *db, const char *sql, int nbytes, sqlite3_stmt **stmt, const char **remain, int *nremain)
{
    int rc = sqlite3_prepare_v2(db, sql, nbytes, stmt, remain);
    *nremain = *remain ? nbytes - (int)(*remain - sql) : 0;
    return rc;
}

int sqlite3_finalize_interop(sqlite3_stmt *stmt) { return sqlite3_finalize(stmt); }
int sqlite3_reset_interop(sqlite3_stmt *stmt) { return sqlite3_reset(stmt); }
int sqlite3_changes_interop(sqlite3 *db) { return sqlite3_changes(db); }
int sqlite3_malloc_size_interop(void *p) { return (int)sqlite3_msize(p); }

const unsigned char *sqlite3_column_text_interop(sqlite3_stmt *stmt, int col, int *len)
{
    const unsigned char *text = sqlite3_column_text(stmt, col);
    *len = sqlite3_column_bytes(stmt, col);
    return text;
}

const unsigned char *sqlite3_value_text_interop(sqlite3_value *value, int *len)
{
    const unsigned char *text = sqlite3_value_text(value);
    *len = sqlite3_value_bytes(value);
    return text;
}

#define NAME_INTEROP(name) \
    const char *sqlite3_##name##_interop(sqlite3_stmt *stmt, int col, int *len) \
    { const char *s = sqlite3_##name(stmt, col); *len = length(s); return s; }
NAME_INTEROP(column_name)
NAME_INTEROP(column_decltype)
NAME_INTEROP(column_database_name)
NAME_INTEROP(column_table_name)
NAME_INTEROP(column_origin_name)
NAME_INTEROP(bind_parameter_name)

int sqlite3_table_column_metadata_interop(sqlite3 *db, const char *dbName, const char *table, const char *column,
    const char **dataType, const char **collSeq, int *notNull, int *primaryKey, int *autoInc, int *dtLen, int *csLen)
{
    int rc = sqlite3_table_column_metadata(db, dbName, table, column, dataType, collSeq, notNull, primaryKey, autoInc);
    *dtLen = length(*dataType);
    *csLen = length(*collSeq);
    return rc;
}

int sqlite3_create_function_interop(sqlite3 *db, const char *name, int nArgs, int nType, void *user,
    void (*func)(sqlite3_context *, int, sqlite3_value **), void (*step)(sqlite3_context *, int, sqlite3_value **),
    void (*final)(sqlite3_context *), int needCollSeq)
{
    return sqlite3_create_function(db, name, nArgs, nType, user, func, step, final);
}

const char *interop_libversion(void) { return sqlite3_libversion(); }
const char *interop_sourceid(void) { return sqlite3_sourceid(); }
int interop_compileoption_used(const char *name) { return sqlite3_compileoption_used(name); }
const char *interop_compileoption_get(int n) { return sqlite3_compileoption_get(n); }
