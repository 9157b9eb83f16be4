/*
 * Stand-in for the King SDK's native library "vallemex" (outside code that no registry serves).
 * It exports the 18 functions that King/Sdk/ValleMex.cs imports, with the same signatures. There
 * is no King server behind it: it keeps what it is told (the init parameters, the connection
 * state, the app's lifecycle state and invocations, the tracked analytics events) and hands events
 * back through ksdk_poll_event as King/Sdk/ValleMex.cs and StructMarshal.cs read them: a block
 * that starts with a 32-bit event type, followed by the payload packed field after field.
 */

#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* Values of the C# enums in King/Sdk. */
enum { RESULT_SUCCESS = 1, RESULT_ERROR = 2 };
enum {
    STATE_DISCONNECTED = 1, STATE_CONNECTING, STATE_CANCELLED, STATE_AUTHENTICATION_ERROR,
    STATE_ERROR, STATE_CONNECTED
};
enum { EVENT_JSON_RPC_INVOKE_COMPLETED = 100, EVENT_GRAPH_CONNECT_COMPLETED = 201 };
enum { JSON_RPC_ERROR = 4 };
enum { SOCIAL_NETWORK_KINGDOM = 2 };
enum { CONFIG_SERVER_URL = 104 };
enum { APP_NOT_STARTED, APP_STARTED, APP_PAUSED, APP_RESUMED, APP_TERMINATED };

/* The C# structs, sequential in the platform's natural layout. */
typedef struct { int32_t key; const char *value; } InitParameter;
typedef struct { const char *key; const char *value; } KeyValuePair;
typedef struct { int32_t state; } ConnectionStatus;

typedef struct { int32_t key; char *value; } StoredParameter;
typedef struct { char *key; char *value; } StoredExtra;
typedef struct { int64_t event_id; char *method; char *parameters; } TrackedEvent;

typedef struct QueuedEvent {
    unsigned char *block;
    struct QueuedEvent *next;
} QueuedEvent;

static int initialized;
static StoredParameter *init_parameters;
static uint32_t init_parameter_count;

static int32_t connection_state = STATE_DISCONNECTED;
static int32_t connect_network;
static int32_t signed_in_network;
static int connect_pending;
static int32_t auto_connect_retries;

static int app_state = APP_NOT_STARTED;
static char *invoked_url;
static StoredExtra *invoked_extras;
static uint32_t invoked_extra_count;

static TrackedEvent *tracked_events;
static size_t tracked_event_count;

static int32_t next_request_id = 1;

static QueuedEvent *queue_head;
static QueuedEvent *queue_tail;
static unsigned char *polled_block;

static const char version[] = "vallemex stand-in 1.0";

static char *copy_string(const char *s)
{
    char *copy;
    size_t length;

    if (s == NULL)
        return NULL;
    length = strlen(s) + 1;
    copy = malloc(length);
    memcpy(copy, s, length);
    return copy;
}

/* Queues an event block: the type, then each 32-bit payload value in order. */
static void queue_event(int32_t type, const int32_t *payload, size_t payload_count)
{
    QueuedEvent *event = malloc(sizeof(QueuedEvent));

    event->block = malloc(sizeof(int32_t) * (1 + payload_count));
    memcpy(event->block, &type, sizeof(int32_t));
    if (payload_count > 0)
        memcpy(event->block + sizeof(int32_t), payload, sizeof(int32_t) * payload_count);
    event->next = NULL;
    if (queue_tail != NULL)
        queue_tail->next = event;
    else
        queue_head = event;
    queue_tail = event;
}

static const char *init_parameter(int32_t key)
{
    uint32_t i;

    for (i = 0; i < init_parameter_count; i++) {
        if (init_parameters[i].key == key)
            return init_parameters[i].value;
    }
    return NULL;
}

static void free_init_parameters(void)
{
    uint32_t i;

    for (i = 0; i < init_parameter_count; i++)
        free(init_parameters[i].value);
    free(init_parameters);
    init_parameters = NULL;
    init_parameter_count = 0;
}

static void free_invocation(void)
{
    uint32_t i;

    free(invoked_url);
    invoked_url = NULL;
    for (i = 0; i < invoked_extra_count; i++) {
        free(invoked_extras[i].key);
        free(invoked_extras[i].value);
    }
    free(invoked_extras);
    invoked_extras = NULL;
    invoked_extra_count = 0;
}

static void record_tracked_event(int64_t event_id, const char *method, const char *parameters)
{
    tracked_events = realloc(tracked_events, sizeof(TrackedEvent) * (tracked_event_count + 1));
    tracked_events[tracked_event_count].event_id = event_id;
    tracked_events[tracked_event_count].method = copy_string(method);
    tracked_events[tracked_event_count].parameters = copy_string(parameters);
    tracked_event_count++;
}

int32_t ksdk_analytics_track_custom(const char *method, const char *parameters)
{
    if (!initialized || method == NULL)
        return RESULT_ERROR;
    record_tracked_event(0, method, parameters);
    return RESULT_SUCCESS;
}

int32_t ksdk_analytics_track_event(int64_t event_id, const char *parameters)
{
    if (!initialized)
        return RESULT_ERROR;
    record_tracked_event(event_id, NULL, parameters);
    return RESULT_SUCCESS;
}

int32_t ksdk_graph_set_auto_connect_retries(int32_t enabled)
{
    auto_connect_retries = enabled;
    return RESULT_SUCCESS;
}

/* The connect completes on the next ksdk_update, with a GraphConnectCompleted event. */
int32_t ksdk_graph_connect(int32_t social_network)
{
    connection_state = STATE_CONNECTING;
    connect_network = social_network;
    connect_pending = 1;
    return next_request_id++;
}

int32_t ksdk_graph_disconnect(void)
{
    int was_connected = connection_state == STATE_CONNECTED || connection_state == STATE_CONNECTING;

    connect_pending = 0;
    signed_in_network = 0;
    connection_state = STATE_DISCONNECTED;
    return was_connected;
}

ConnectionStatus ksdk_graph_get_connection_status(void)
{
    ConnectionStatus status;

    status.state = connection_state;
    return status;
}

/* The social network of the current sign-in; 0 while not connected. */
int32_t ksdk_graph_get_sign_in_source(void)
{
    return signed_in_network;
}

/* There is no remote to call: the invocation completes on the next poll with an error result. */
int32_t ksdk_json_rpc_invoke(const char *method, const char *parameters)
{
    int32_t payload[2];

    (void)method;
    (void)parameters;
    payload[0] = next_request_id++;
    payload[1] = JSON_RPC_ERROR;
    queue_event(EVENT_JSON_RPC_INVOKE_COMPLETED, payload, 2);
    return payload[0];
}

const char *ksdk_get_version(void)
{
    return version;
}

/* The values are copied: the caller's strings are freed when the call returns. */
int32_t ksdk_init(const InitParameter *init_data, uint32_t size)
{
    uint32_t i;

    if (init_data == NULL && size > 0)
        return RESULT_ERROR;
    free_init_parameters();
    init_parameters = calloc(size > 0 ? size : 1, sizeof(StoredParameter));
    for (i = 0; i < size; i++) {
        init_parameters[i].key = init_data[i].key;
        init_parameters[i].value = copy_string(init_data[i].value);
    }
    init_parameter_count = size;
    initialized = 1;
    return RESULT_SUCCESS;
}

int32_t ksdk_destroy(void)
{
    size_t i;
    QueuedEvent *event;

    if (!initialized)
        return RESULT_ERROR;
    free_init_parameters();
    free_invocation();
    for (i = 0; i < tracked_event_count; i++) {
        free(tracked_events[i].method);
        free(tracked_events[i].parameters);
    }
    free(tracked_events);
    tracked_events = NULL;
    tracked_event_count = 0;
    while (queue_head != NULL) {
        event = queue_head;
        queue_head = event->next;
        free(event->block);
        free(event);
    }
    queue_tail = NULL;
    free(polled_block);
    polled_block = NULL;
    connect_pending = 0;
    signed_in_network = 0;
    connection_state = STATE_DISCONNECTED;
    initialized = 0;
    return RESULT_SUCCESS;
}

void ksdk_on_app_start(void)
{
    app_state = APP_STARTED;
}

void ksdk_on_app_pause(void)
{
    app_state = APP_PAUSED;
}

void ksdk_on_app_resume(void)
{
    app_state = APP_RESUMED;
}

void ksdk_on_app_terminate(void)
{
    app_state = APP_TERMINATED;
}

int32_t ksdk_on_app_invoked(const char *url, const KeyValuePair *extras, uint32_t extras_size)
{
    uint32_t i;

    if (url == NULL || (extras == NULL && extras_size > 0))
        return RESULT_ERROR;
    free_invocation();
    invoked_url = copy_string(url);
    invoked_extras = calloc(extras_size > 0 ? extras_size : 1, sizeof(StoredExtra));
    for (i = 0; i < extras_size; i++) {
        invoked_extras[i].key = copy_string(extras[i].key);
        invoked_extras[i].value = copy_string(extras[i].value);
    }
    invoked_extra_count = extras_size;
    return RESULT_SUCCESS;
}

/*
 * Completes a pending connect. It succeeds when the SDK was initialized with a server URL and the
 * network is Kingdom; the event's payload is { int success; }.
 */
void ksdk_update(void)
{
    const char *server_url;
    int32_t success;

    if (!connect_pending)
        return;
    connect_pending = 0;
    server_url = init_parameter(CONFIG_SERVER_URL);
    success = initialized && server_url != NULL && server_url[0] != '\0'
        && connect_network == SOCIAL_NETWORK_KINGDOM;
    if (success) {
        connection_state = STATE_CONNECTED;
        signed_in_network = connect_network;
    } else {
        connection_state = STATE_ERROR;
        signed_in_network = 0;
    }
    queue_event(EVENT_GRAPH_CONNECT_COMPLETED, &success, 1);
}

/* The block handed out stays valid until the next call; NULL when no event is queued. */
const void *ksdk_poll_event(void)
{
    QueuedEvent *event;

    free(polled_block);
    polled_block = NULL;
    if (queue_head == NULL)
        return NULL;
    event = queue_head;
    queue_head = event->next;
    if (queue_head == NULL)
        queue_tail = NULL;
    polled_block = event->block;
    free(event);
    return polled_block;
}
