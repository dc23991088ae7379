/* Stand-in for the Tobii Stream Engine runtime and the eye trackers it sees, so that
 * EyeTrackerInfo runs without the runtime or a tracker. It is not Tobii's code: it has only the
 * six functions that the Interop imports, with their C signatures.
 *
 * The connected trackers are read from tobii_trackers.txt in the current directory, one a line:
 * url;serial_number;model;generation;firmware_version;integration_id;hw_calibration_version;
 * hw_calibration_date;lot_id;integration_type;runtime_build_version
 *
 * Windows: x86_64-w64-mingw32-gcc -shared -o tobii_stream_engine.dll tobii_stream_engine.c
 * Linux:   cc -shared -fPIC -o libtobii_stream_engine.so tobii_stream_engine.c
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define TOBII_API __declspec(dllexport) __cdecl
#else
#define TOBII_API
#endif

#define TRACKERS_FILE "tobii_trackers.txt"

typedef enum
{
    TOBII_ERROR_NO_ERROR = 0,
    TOBII_ERROR_CONNECTION_FAILED = 5,
    TOBII_ERROR_INVALID_PARAMETER = 8
} tobii_error_t;

typedef struct
{
    char serial_number[256];
    char model[256];
    char generation[256];
    char firmware_version[256];
    char integration_id[128];
    char hw_calibration_version[128];
    char hw_calibration_date[128];
    char lot_id[128];
    char integration_type[256];
    char runtime_build_version[256];
} tobii_device_info_t;

typedef struct tracker
{
    char url[256];
    tobii_device_info_t info;
    struct tracker *next;
} tracker_t;

typedef struct
{
    tracker_t *trackers;
} tobii_api_t;

typedef struct
{
    tobii_device_info_t info;
} tobii_device_t;

typedef void (*tobii_device_url_receiver_t)(char const *url, void *user_data);

/* Copies the field at *cursor, up to the next ';', into dest, and moves *cursor past it. */
static void read_field(char **cursor, char *dest, size_t size)
{
    size_t length = strcspn(*cursor, ";");

    snprintf(dest, size, "%.*s", (int)length, *cursor);
    *cursor += length + ((*cursor)[length] == ';');
}

static tracker_t *read_trackers(void)
{
    tracker_t *first = NULL, **last = &first;
    char line[4096];
    FILE *file = fopen(TRACKERS_FILE, "r");

    if (!file)
        return NULL;

    while (fgets(line, sizeof line, file))
    {
        char *cursor = line;
        tracker_t *tracker;
        tobii_device_info_t *info;

        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '\0')
            continue;

        tracker = calloc(1, sizeof *tracker);
        info = &tracker->info;
        read_field(&cursor, tracker->url, sizeof tracker->url);
        read_field(&cursor, info->serial_number, sizeof info->serial_number);
        read_field(&cursor, info->model, sizeof info->model);
        read_field(&cursor, info->generation, sizeof info->generation);
        read_field(&cursor, info->firmware_version, sizeof info->firmware_version);
        read_field(&cursor, info->integration_id, sizeof info->integration_id);
        read_field(&cursor, info->hw_calibration_version, sizeof info->hw_calibration_version);
        read_field(&cursor, info->hw_calibration_date, sizeof info->hw_calibration_date);
        read_field(&cursor, info->lot_id, sizeof info->lot_id);
        read_field(&cursor, info->integration_type, sizeof info->integration_type);
        read_field(&cursor, info->runtime_build_version, sizeof info->runtime_build_version);

        *last = tracker;
        last = &tracker->next;
    }

    fclose(file);
    return first;
}

tobii_error_t TOBII_API tobii_api_create(tobii_api_t **api, void const *custom_alloc, void const *custom_log)
{
    (void)custom_alloc;
    (void)custom_log;

    *api = calloc(1, sizeof **api);
    (*api)->trackers = read_trackers();
    return TOBII_ERROR_NO_ERROR;
}

tobii_error_t TOBII_API tobii_api_destroy(tobii_api_t *api)
{
    while (api->trackers)
    {
        tracker_t *next = api->trackers->next;

        free(api->trackers);
        api->trackers = next;
    }

    free(api);
    return TOBII_ERROR_NO_ERROR;
}

tobii_error_t TOBII_API tobii_enumerate_local_device_urls(tobii_api_t *api, tobii_device_url_receiver_t receiver,
                                                          void *user_data)
{
    tracker_t *tracker;

    for (tracker = api->trackers; tracker; tracker = tracker->next)
        receiver(tracker->url, user_data);

    return TOBII_ERROR_NO_ERROR;
}

tobii_error_t TOBII_API tobii_device_create(tobii_api_t *api, char const *url, int field_of_use,
                                            tobii_device_t **device)
{
    tracker_t *tracker;

    (void)field_of_use;

    for (tracker = api->trackers; tracker; tracker = tracker->next)
    {
        if (strcmp(tracker->url, url) == 0)
        {
            *device = calloc(1, sizeof **device);
            (*device)->info = tracker->info;
            return TOBII_ERROR_NO_ERROR;
        }
    }

    return TOBII_ERROR_CONNECTION_FAILED;
}

tobii_error_t TOBII_API tobii_get_device_info(tobii_device_t *device, tobii_device_info_t *device_info)
{
    if (!device)
        return TOBII_ERROR_INVALID_PARAMETER;

    *device_info = device->info;
    return TOBII_ERROR_NO_ERROR;
}

tobii_error_t TOBII_API tobii_device_destroy(tobii_device_t *device)
{
    free(device);
    return TOBII_ERROR_NO_ERROR;
}
