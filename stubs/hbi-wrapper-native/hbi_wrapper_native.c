/* Stand-in for the native analytics library libhbi-wrapper-native: keeps one instance, checks the
 * call order the SDK relies on, and writes each sent event as one JSON line to the file named by
 * HBI_EVENTS_PATH, or to standard output when it is unset. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

enum { NONE, NULL_INSTANCE, UNINITIALIZED, BUSY, NO_LOGGING_ACTIVE, PARAMS_EMPTY };
enum { LOG_CLOSED, LOG_OPEN, LOG_ENDED };

typedef struct {
    char project[256], sku[256], platform[64], user[33], session[33];
    char vendor[256], renderer[256], version[256];
    int initialized, dev_mode, log_state;
    FILE *params_stream;
    char *params;
    size_t params_len;
} Instance;

static Instance *instance;
static int last_error = NONE;

static int has_instance(void) {
    if (!instance)
        last_error = NULL_INSTANCE;
    return instance != NULL;
}

static int is_initialized(void) {
    if (!has_instance())
        return 0;
    if (!instance->initialized)
        last_error = UNINITIALIZED;
    return instance->initialized;
}

static void copy(char *to, size_t size, const char *from) {
    snprintf(to, size, "%s", from ? from : "");
}

static void new_id(char *id) {
    static unsigned counter;
    srand((unsigned)time(NULL) ^ (unsigned)getpid() ^ (++counter * 2654435761u));
    for (int i = 0; i < 32; i++)
        id[i] = "0123456789abcdef"[rand() % 16];
    id[32] = '\0';
}

static char *duplicate(const char *text) {
    char *result = malloc(strlen(text) + 1);
    strcpy(result, text);
    return result;
}

/* Writes text as a quoted JSON string. */
static void write_string(FILE *out, const char *text) {
    fputc('"', out);
    for (const char *c = text; *c; c++) {
        if (*c == '"' || *c == '\\')
            fprintf(out, "\\%c", *c);
        else if ((unsigned char)*c < 0x20)
            fprintf(out, "\\u%04x", *c);
        else
            fputc(*c, out);
    }
    fputc('"', out);
}

static void write_field(FILE *out, const char *separator, const char *name, const char *value) {
    fprintf(out, "%s\"%s\":", separator, name);
    write_string(out, value);
}

static void drop_log(void) {
    if (instance->params_stream)
        fclose(instance->params_stream);
    free(instance->params);
    instance->params_stream = NULL;
    instance->params = NULL;
    instance->log_state = LOG_CLOSED;
}

/* Adds "key":value to the open log; value is written as a string when quote is set. */
static void push(const char *key, const char *value, int quote) {
    if (!has_instance())
        return;
    if (instance->log_state != LOG_OPEN) {
        last_error = NO_LOGGING_ACTIVE;
        return;
    }
    FILE *params = instance->params_stream;
    if (ftell(params) > 0)
        fputc(',', params);
    write_string(params, key);
    fputc(':', params);
    if (quote)
        write_string(params, value);
    else
        fputs(value, params);
}

static void send_log(int monetize, long long cents) {
    if (!has_instance())
        return;
    if (instance->log_state != LOG_ENDED) {
        last_error = NO_LOGGING_ACTIVE;
        return;
    }
    const char *path = getenv("HBI_EVENTS_PATH");
    FILE *out = path ? fopen(path, "a") : stdout;
    if (out) {
        write_field(out, "{", "project", instance->project);
        write_field(out, ",", "sku", instance->sku);
        write_field(out, ",", "platform", instance->platform);
        fprintf(out, ",\"dev_mode\":%s", instance->dev_mode ? "true" : "false");
        write_field(out, ",", "user", instance->user);
        write_field(out, ",", "session", instance->session);
        write_field(out, ",\"gpu\":{", "vendor", instance->vendor);
        write_field(out, ",", "renderer", instance->renderer);
        write_field(out, ",", "version", instance->version);
        fprintf(out, "},\"params\":{%s}", instance->params);
        if (monetize)
            fprintf(out, ",\"cents\":%lld", cents);
        fputs("}\n", out);
        if (out == stdout)
            fflush(out);
        else
            fclose(out);
    }
    drop_log();
}

void HBI_QueryInterface(void) {
    if (!instance)
        instance = calloc(1, sizeof(Instance));
}

void HBI_Initialize(const char *project, const char *sku, int isDevMode, const char *platformOverride) {
    if (!has_instance())
        return;
    copy(instance->project, sizeof instance->project, project);
    copy(instance->sku, sizeof instance->sku, sku);
    copy(instance->platform, sizeof instance->platform,
         platformOverride && *platformOverride ? platformOverride : "linux");
    instance->dev_mode = isDevMode != 0;
    if (!instance->user[0])
        new_id(instance->user);
    new_id(instance->session);
    instance->initialized = 1;
}

void HBI_SetGpuInfo(const char *vendor, const char *renderer, const char *version) {
    if (!has_instance())
        return;
    copy(instance->vendor, sizeof instance->vendor, vendor);
    copy(instance->renderer, sizeof instance->renderer, renderer);
    copy(instance->version, sizeof instance->version, version);
}

char *HBI_UserId(void) {
    return is_initialized() ? duplicate(instance->user) : NULL;
}

char *HBI_SessionId(void) {
    return is_initialized() ? duplicate(instance->session) : NULL;
}

int HBI_Initialized(void) {
    return has_instance() && instance->initialized;
}

int HBI_LastError(void) {
    return last_error;
}

void HBI_ClearLastError(void) {
    last_error = NONE;
}

void HBI_BeginLog(void) {
    if (!is_initialized())
        return;
    if (instance->log_state == LOG_OPEN) {
        last_error = BUSY;
        return;
    }
    drop_log();
    instance->params_stream = open_memstream(&instance->params, &instance->params_len);
    instance->log_state = LOG_OPEN;
}

void HBI_PushBoolParam(const char *key, int val) {
    push(key, val ? "true" : "false", 0);
}

void HBI_PushIntParam(const char *key, int val) {
    char text[32];
    snprintf(text, sizeof text, "%d", val);
    push(key, text, 0);
}

void HBI_PushLongParam(const char *key, long long val) {
    char text[32];
    snprintf(text, sizeof text, "%lld", val);
    push(key, text, 0);
}

void HBI_PushFloatParam(const char *key, double val) {
    char text[64];
    snprintf(text, sizeof text, "%.17g", val);
    push(key, text, 0);
}

void HBI_PushStringParam(const char *key, const char *val) {
    push(key, val ? val : "", 1);
}

void HBI_EndLog(void) {
    if (!has_instance())
        return;
    if (instance->log_state != LOG_OPEN) {
        last_error = NO_LOGGING_ACTIVE;
        return;
    }
    fclose(instance->params_stream);
    instance->params_stream = NULL;
    if (!instance->params_len) {
        last_error = PARAMS_EMPTY;
        drop_log();
        return;
    }
    instance->log_state = LOG_ENDED;
}

void HBI_SendLog(void) {
    send_log(0, 0);
}

void HBI_SendMonetizeLog(long long cents) {
    send_log(1, cents);
}

void HBI_Shutdown(void) {
    if (!has_instance())
        return;
    drop_log();
    free(instance);
    instance = NULL;
}
