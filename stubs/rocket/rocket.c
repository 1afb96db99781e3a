/*
 * Replacement for the Rocket sync-tracker client library, written for this project.
 * Only the six calls DotRocket uses: sync_create_device, sync_destroy_device, sync_get_track,
 * sync_get_val, sync_connect, sync_update. Linux, POSIX sockets.
 *
 * Protocol: TCP; client sends "hello, synctracker!", editor answers "hello, demo!". Integers are
 * 32-bit big-endian, floats go as their 32 bits big-endian.
 *   client -> editor: GET_TRACK (2, len, name), SET_ROW (3, row)
 *   editor -> client: SET_KEY (0, track, row, value, interpolation), DELETE_KEY (1, track, row),
 *                     SET_ROW (3, row), PAUSE (4, flag), SAVE_TRACKS (5)
 * Track file "<device>_<track>.track": int32 count, then per key int32 row, float value,
 * byte interpolation, in the machine's byte order, packed.
 */
#include <arpa/inet.h>
#include <errno.h>
#include <netdb.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

enum { SET_KEY = 0, DELETE_KEY = 1, GET_TRACK = 2, SET_ROW = 3, PAUSE = 4, SAVE_TRACKS = 5 };
enum { KEY_STEP = 0, KEY_LINEAR = 1, KEY_SMOOTH = 2, KEY_RAMP = 3 };

static const char CLIENT_GREET[] = "hello, synctracker!";
static const char SERVER_GREET[] = "hello, demo!";

struct track_key {
    int row;
    float value;
    unsigned char type;
};

struct sync_track {
    char *name;
    struct track_key *keys;
    int num_keys;
};

struct sync_device {
    char *name;
    struct sync_track **tracks;
    size_t num_tracks;
    int sock;           /* -1 while not connected */
    int row_sent;       /* last row sent to the editor */
    int row_sent_valid;
};

struct sync_cb {
    void (*pause)(void *, int);
    void (*set_row)(void *, int);
    int (*is_playing)(void *);
};

/* ---- sockets ---- */

static int send_all(int sock, const void *buf, size_t len)
{
    const char *p = buf;
    while (len > 0) {
        ssize_t n = send(sock, p, len, MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0)
            return -1;
        p += n;
        len -= (size_t)n;
    }
    return 0;
}

static int recv_all(int sock, void *buf, size_t len)
{
    char *p = buf;
    while (len > 0) {
        ssize_t n = recv(sock, p, len, 0);
        if (n < 0 && errno == EINTR)
            continue; /* the host runtime's signals (Mono's GC) interrupt socket calls */
        if (n <= 0)
            return -1;
        p += n;
        len -= (size_t)n;
    }
    return 0;
}

static void put_u32(unsigned char *p, uint32_t v)
{
    v = htonl(v);
    memcpy(p, &v, 4);
}

static uint32_t get_u32(const unsigned char *p)
{
    uint32_t v;
    memcpy(&v, p, 4);
    return ntohl(v);
}

/* connect(), finished by waiting when a signal interrupts it. */
static int connect_to(int sock, const struct sockaddr *addr, socklen_t len)
{
    struct pollfd pfd = { sock, POLLOUT, 0 };
    int err = 0;
    socklen_t size = sizeof(err);
    if (connect(sock, addr, len) == 0)
        return 0;
    if (errno != EINTR && errno != EINPROGRESS)
        return -1;
    while (poll(&pfd, 1, 5000) < 0)
        if (errno != EINTR)
            return -1;
    if (!pfd.revents || getsockopt(sock, SOL_SOCKET, SO_ERROR, &err, &size) || err)
        return -1;
    return 0;
}

static void disconnect(struct sync_device *d)
{
    if (d->sock >= 0)
        close(d->sock);
    d->sock = -1;
}

static int send_get_track(struct sync_device *d, const char *name)
{
    size_t len = strlen(name);
    unsigned char head[5];
    head[0] = GET_TRACK;
    put_u32(head + 1, (uint32_t)len);
    return send_all(d->sock, head, 5) || send_all(d->sock, name, len) ? -1 : 0;
}

/* ---- keys ---- */

/* Index of the key at row, or -(insertion point) - 1 when there is none. */
static int find_key(const struct sync_track *t, int row)
{
    int lo = 0, hi = t->num_keys;
    while (lo < hi) {
        int mid = (lo + hi) / 2;
        if (t->keys[mid].row == row)
            return mid;
        if (t->keys[mid].row < row)
            lo = mid + 1;
        else
            hi = mid;
    }
    return -lo - 1;
}

static int set_key(struct sync_track *t, struct track_key key)
{
    int i = find_key(t, key.row);
    if (i < 0) {
        struct track_key *keys = realloc(t->keys, sizeof(*keys) * (size_t)(t->num_keys + 1));
        if (!keys)
            return -1;
        t->keys = keys;
        i = -i - 1;
        memmove(keys + i + 1, keys + i, sizeof(*keys) * (size_t)(t->num_keys - i));
        t->num_keys++;
    }
    t->keys[i] = key;
    return 0;
}

static void delete_key(struct sync_track *t, int row)
{
    int i = find_key(t, row);
    if (i < 0)
        return;
    memmove(t->keys + i, t->keys + i + 1, sizeof(*t->keys) * (size_t)(t->num_keys - i - 1));
    t->num_keys--;
}

float sync_get_val(const struct sync_track *t, double row)
{
    int i;
    double a, b, f;
    if (!t || t->num_keys == 0)
        return 0.0f;
    if (!(row >= t->keys[0].row))
        return t->keys[0].value;
    if (row >= t->keys[t->num_keys - 1].row)
        return t->keys[t->num_keys - 1].value;
    i = find_key(t, (int)row);
    if (i < 0)
        i = -i - 2; /* the key before the insertion point */
    a = t->keys[i].value;
    b = t->keys[i + 1].value;
    f = (row - t->keys[i].row) / (double)(t->keys[i + 1].row - t->keys[i].row);
    switch (t->keys[i].type) {
    case KEY_LINEAR: break;
    case KEY_SMOOTH: f = f * f * (3.0 - 2.0 * f); break;
    case KEY_RAMP: f = f * f; break;
    default: return (float)a;
    }
    return (float)(a + (b - a) * f);
}

/* ---- track files ---- */

static char *track_path(const struct sync_device *d, const char *track)
{
    size_t len = strlen(d->name) + strlen(track) + sizeof("_.track");
    char *path = malloc(len);
    if (path)
        snprintf(path, len, "%s_%s.track", d->name, track);
    return path;
}

static void load_track(const struct sync_device *d, struct sync_track *t)
{
    char *path = track_path(d, t->name);
    FILE *f = path ? fopen(path, "rb") : NULL;
    int32_t count, i;
    free(path);
    if (!f)
        return;
    if (fread(&count, sizeof(count), 1, f) == 1) {
        for (i = 0; i < count; i++) {
            int32_t row;
            struct track_key key;
            if (fread(&row, sizeof(row), 1, f) != 1 || fread(&key.value, sizeof(key.value), 1, f) != 1
                || fread(&key.type, 1, 1, f) != 1)
                break;
            key.row = row;
            if (set_key(t, key))
                break;
        }
    }
    fclose(f);
}

static void save_track(const struct sync_device *d, const struct sync_track *t)
{
    char *path = track_path(d, t->name);
    FILE *f = path ? fopen(path, "wb") : NULL;
    int32_t count = t->num_keys, i;
    free(path);
    if (!f)
        return;
    fwrite(&count, sizeof(count), 1, f);
    for (i = 0; i < count; i++) {
        int32_t row = t->keys[i].row;
        fwrite(&row, sizeof(row), 1, f);
        fwrite(&t->keys[i].value, sizeof(float), 1, f);
        fwrite(&t->keys[i].type, 1, 1, f);
    }
    fclose(f);
}

/* ---- device ---- */

struct sync_device *sync_create_device(const char *name)
{
    struct sync_device *d = calloc(1, sizeof(*d));
    if (!d)
        return NULL;
    d->name = strdup(name ? name : "");
    if (!d->name) {
        free(d);
        return NULL;
    }
    d->sock = -1;
    return d;
}

void sync_destroy_device(struct sync_device *d)
{
    size_t i;
    if (!d)
        return;
    disconnect(d);
    for (i = 0; i < d->num_tracks; i++) {
        free(d->tracks[i]->name);
        free(d->tracks[i]->keys);
        free(d->tracks[i]);
    }
    free(d->tracks);
    free(d->name);
    free(d);
}

const struct sync_track *sync_get_track(struct sync_device *d, const char *name)
{
    struct sync_track *t, **tracks;
    size_t i;
    if (!d || !name)
        return NULL;
    for (i = 0; i < d->num_tracks; i++)
        if (strcmp(d->tracks[i]->name, name) == 0)
            return d->tracks[i];

    tracks = realloc(d->tracks, sizeof(*tracks) * (d->num_tracks + 1));
    if (!tracks)
        return NULL;
    d->tracks = tracks;
    t = calloc(1, sizeof(*t));
    if (!t || !(t->name = strdup(name))) {
        free(t);
        return NULL;
    }
    /* The track's number is its index: tracks are asked for in this order on every connection. */
    d->tracks[d->num_tracks++] = t;
    if (d->sock >= 0) {
        if (send_get_track(d, name))
            disconnect(d);
    } else {
        load_track(d, t);
    }
    return t;
}

int sync_connect(struct sync_device *d, const char *host, unsigned short port)
{
    struct addrinfo hints, *res, *ai;
    struct timeval tv = { 5, 0 };
    char service[8], greet[sizeof(SERVER_GREET) - 1];
    int sock = -1, one = 1;
    size_t i;

    if (!d || !host)
        return -1;
    disconnect(d);

    memset(&hints, 0, sizeof(hints));
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(service, sizeof(service), "%u", (unsigned)port);
    if (getaddrinfo(host, service, &hints, &res) != 0)
        return -1;
    for (ai = res; ai; ai = ai->ai_next) {
        sock = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (sock < 0)
            continue;
        if (connect_to(sock, ai->ai_addr, ai->ai_addrlen) == 0)
            break;
        close(sock);
        sock = -1;
    }
    freeaddrinfo(res);
    if (sock < 0)
        return -1;

    /* A bounded wait for the greeting and for the rest of a command once its first byte is in. */
    setsockopt(sock, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof(tv));
    setsockopt(sock, IPPROTO_TCP, TCP_NODELAY, &one, sizeof(one));
    if (send_all(sock, CLIENT_GREET, sizeof(CLIENT_GREET) - 1)
        || recv_all(sock, greet, sizeof(greet))
        || memcmp(greet, SERVER_GREET, sizeof(greet)) != 0) {
        close(sock);
        return -1;
    }

    d->sock = sock;
    d->row_sent_valid = 0;
    for (i = 0; i < d->num_tracks; i++) {
        if (send_get_track(d, d->tracks[i]->name)) {
            disconnect(d);
            return -1;
        }
    }
    return 0;
}

/* Reads and applies one editor command; -1 when the link is lost or the command is bad. */
static int handle_command(struct sync_device *d, const struct sync_cb *cb, void *param)
{
    unsigned char cmd, buf[13];
    size_t i;

    if (recv_all(d->sock, &cmd, 1))
        return -1;
    switch (cmd) {
    case SET_KEY: {
        struct track_key key;
        uint32_t track, bits;
        if (recv_all(d->sock, buf, 13))
            return -1;
        track = get_u32(buf);
        key.row = (int)get_u32(buf + 4);
        bits = get_u32(buf + 8);
        memcpy(&key.value, &bits, 4);
        key.type = buf[12];
        if (track < d->num_tracks && set_key(d->tracks[track], key))
            return -1;
        break;
    }
    case DELETE_KEY:
        if (recv_all(d->sock, buf, 8))
            return -1;
        if (get_u32(buf) < d->num_tracks)
            delete_key(d->tracks[get_u32(buf)], (int)get_u32(buf + 4));
        break;
    case SET_ROW:
        if (recv_all(d->sock, buf, 4))
            return -1;
        if (cb && cb->set_row)
            cb->set_row(param, (int)get_u32(buf));
        break;
    case PAUSE:
        if (recv_all(d->sock, buf, 1))
            return -1;
        if (cb && cb->pause)
            cb->pause(param, buf[0]);
        break;
    case SAVE_TRACKS:
        for (i = 0; i < d->num_tracks; i++)
            save_track(d, d->tracks[i]);
        break;
    default:
        return -1;
    }
    return 0;
}

int sync_update(struct sync_device *d, int row, struct sync_cb *cb, void *param)
{
    if (!d)
        return -1;
    /* Every command already pending, without waiting for more (a callback may drop the link). */
    for (;;) {
        struct pollfd pfd = { d->sock, POLLIN, 0 };
        if (d->sock < 0)
            return -1;
        if (poll(&pfd, 1, 0) <= 0 || !pfd.revents)
            break;
        if (handle_command(d, cb, param)) {
            disconnect(d);
            return -1;
        }
    }

    if (cb && cb->is_playing && cb->is_playing(param) && (!d->row_sent_valid || row != d->row_sent)) {
        unsigned char msg[5];
        msg[0] = SET_ROW;
        put_u32(msg + 1, (uint32_t)row);
        if (send_all(d->sock, msg, 5)) {
            disconnect(d);
            return -1;
        }
        d->row_sent = row;
        d->row_sent_valid = 1;
    }
    return 0;
}
