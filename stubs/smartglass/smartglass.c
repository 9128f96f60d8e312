/* Stand-in for the native second-screen library, written from the app's callers
   (TelneTro/SmartGlassControllerImplementation.cs imports these from "__Internal").
   Settings (env): SMARTGLASS_CONSOLES, SMARTGLASS_CONSOLE_PORT, SMARTGLASS_TEXTFIELD_FILE, SMARTGLASS_APP_VERSION.
   Build: gcc -shared -fPIC -O2 -pthread -o lib__Internal.so smartglass.c */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <pthread.h>
#include <unistd.h>
#include <netdb.h>
#include <sys/socket.h>
#include <sys/statvfs.h>

/* Callback shapes; a C# bool crosses as a 4-byte int, a string as UTF-8 char*. */
typedef void (*int_cb)(int);
typedef void (*str_cb)(const char *);
typedef void (*int_str_cb)(int, const char *);
typedef void (*str_bool_cb)(const char *, int);

/* Values of the enums in TelneTro/SmartGlass.cs */
enum { LOGGED_OUT = 0, LOGGED_IN = 1 };
enum { LOGIN_LOGOUT = 2 };
enum { DISCONNECTED = 0, CONNECTED = 2, CONN_ERROR = 3 };
enum { LOCATION_FULL = 0 };

static int_cb s_login, s_location, s_setLogLevel;
static str_cb s_discovered, s_channel, s_message;
static int_str_cb s_connState;
static int_cb s_network, s_titleConn;

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static int s_fd = -1;      /* socket of the current connection */
static int s_gen = 0;      /* bumped by every connect/disconnect; a reader whose number is old stays quiet */
static int s_textLine = 0; /* next line of SMARTGLASS_TEXTFIELD_FILE to answer */

static const char *env_or(const char *name, const char *def)
{
	const char *v = getenv(name);
	return (v && *v) ? v : def;
}

int64_t UnityBridge_Native_DeviceFreeBytes(void)
{
	struct statvfs st;
	if (statvfs(".", &st) != 0)
		return 0;
	return (int64_t)st.f_bavail * (int64_t)st.f_frsize;
}

void UnityBridge_NativeSmartGlass_Startup(uint32_t titleId, const char *appKey, const char *appConfig,
	int_cb loginStateChanged, str_cb discoveredConsoles, int_str_cb connectionStateChanged,
	int_cb networkConnectionStateChanged, int_cb titleLocationUpdate, str_cb titleChannelEstablished,
	int_cb titleConnectionUpdate, str_cb messageReceived, int_cb setLogLevel,
	const uint8_t *doneBytes, int doneLen, const uint8_t *cancelBytes, int cancelLen)
{
	s_login = loginStateChanged;
	s_discovered = discoveredConsoles;
	s_connState = connectionStateChanged;
	s_network = networkConnectionStateChanged;
	s_location = titleLocationUpdate;
	s_channel = titleChannelEstablished;
	s_titleConn = titleConnectionUpdate;
	s_message = messageReceived;
	s_setLogLevel = setLogLevel;
}

/* Drops the current connection (or a connect in progress) without a loss report. */
static void drop_connection(void)
{
	pthread_mutex_lock(&s_lock);
	s_gen++;
	if (s_fd >= 0)
		shutdown(s_fd, SHUT_RDWR);
	s_fd = -1;
	pthread_mutex_unlock(&s_lock);
}

void UnityBridge_NativeSmartGlass_DisconnectConnection(void)
{
	drop_connection();
	if (s_connState)
		s_connState(DISCONNECTED, NULL);
}

void UnityBridge_NativeSmartGlass_Shutdown(void)
{
	drop_connection();
}

void UnityBridge_NativeSmartGlass_DoLoginAction(int loginAction, const char *sandboxId, const char *loginUrl,
	const char *completedLoginPath, const char *logoutUrl, const char *completedLogoutPath)
{
	if (s_login)
		s_login(loginAction == LOGIN_LOGOUT ? LOGGED_OUT : LOGGED_IN);
}

void UnityBridge_NativeSmartGlass_CancelLoginAction(void)
{
}

void UnityBridge_NativeSmartGlass_DiscoverConsoles(void)
{
	if (s_discovered)
		s_discovered(env_or("SMARTGLASS_CONSOLES",
			"[{\"deviceId\":\"LOCAL1\",\"name\":\"Local console\",\"host\":\"127.0.0.1\",\"status\":2}]"));
}

void UnityBridge_NativeSmartGlass_CheckNetworkConnection(void)
{
	if (s_network)
		s_network(1);
}

/* Reports a failed connect or a lost connection, unless it was dropped on purpose meanwhile. */
static void report_end(int gen, int fd, const char *error, int wasConnected)
{
	int mine;
	pthread_mutex_lock(&s_lock);
	mine = (gen == s_gen);
	if (mine)
		s_fd = -1;
	pthread_mutex_unlock(&s_lock);
	if (fd >= 0)
		close(fd);
	if (!mine)
		return;
	if (wasConnected && s_titleConn)
		s_titleConn(0);
	if (s_connState)
		s_connState(error ? CONN_ERROR : DISCONNECTED, error);
}

struct conn_args
{
	int gen;
	char host[];
};

static void *connection_thread(void *arg)
{
	struct conn_args *a = arg;
	int gen = a->gen, fd = -1, err = 0;
	struct addrinfo hints, *res = NULL, *ai;
	char errbuf[300];
	size_t cap = 4096, len = 0;
	char *line;

	memset(&hints, 0, sizeof hints);
	hints.ai_family = AF_UNSPEC;
	hints.ai_socktype = SOCK_STREAM;
	err = getaddrinfo(a->host, env_or("SMARTGLASS_CONSOLE_PORT", "5050"), &hints, &res);
	if (err != 0)
	{
		snprintf(errbuf, sizeof errbuf, "%s: %s", a->host, gai_strerror(err));
		free(a);
		report_end(gen, -1, errbuf, 0);
		return NULL;
	}
	for (ai = res; ai; ai = ai->ai_next)
	{
		fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
		if (fd >= 0 && connect(fd, ai->ai_addr, ai->ai_addrlen) == 0)
			break;
		err = errno;
		if (fd >= 0)
			close(fd);
		fd = -1;
	}
	freeaddrinfo(res);
	if (fd < 0)
	{
		snprintf(errbuf, sizeof errbuf, "%s: %s", a->host, strerror(err));
		free(a);
		report_end(gen, -1, errbuf, 0);
		return NULL;
	}
	free(a);

	pthread_mutex_lock(&s_lock);
	if (gen != s_gen)
	{
		pthread_mutex_unlock(&s_lock);
		close(fd);
		return NULL;
	}
	s_fd = fd;
	pthread_mutex_unlock(&s_lock);
	if (s_connState)
		s_connState(CONNECTED, NULL);
	if (s_location)
		s_location(LOCATION_FULL);
	if (s_channel)
		s_channel(NULL);
	if (s_titleConn)
		s_titleConn(1);

	/* Each line is one JSON message. */
	line = malloc(cap);
	for (;;)
	{
		char *nl;
		ssize_t n;
		if (len + 1 >= cap)
			line = realloc(line, cap *= 2);
		n = recv(fd, line + len, cap - len - 1, 0);
		if (n <= 0)
		{
			free(line);
			report_end(gen, fd, n < 0 ? strerror(errno) : NULL, 1);
			return NULL;
		}
		len += n;
		line[len] = 0;
		while ((nl = memchr(line, '\n', len)) != NULL)
		{
			size_t used = nl - line + 1;
			*nl = 0;
			if (nl > line && nl[-1] == '\r')
				nl[-1] = 0;
			if (line[0] && s_message)
			{
				pthread_mutex_lock(&s_lock);
				int mine = (gen == s_gen);
				pthread_mutex_unlock(&s_lock);
				if (mine)
					s_message(line);
			}
			memmove(line, line + used, len - used + 1);
			len -= used;
		}
	}
}

void UnityBridge_NativeSmartGlass_ConnectByAddress(const char *address)
{
	pthread_t t;
	struct conn_args *a;
	const char *host = address ? address : "";

	drop_connection();
	a = malloc(sizeof *a + strlen(host) + 1);
	strcpy(a->host, host);
	pthread_mutex_lock(&s_lock);
	a->gen = s_gen;
	pthread_mutex_unlock(&s_lock);
	pthread_create(&t, NULL, connection_thread, a);
	pthread_detach(t);
}

void UnityBridge_NativeSmartGlass_Log(int level, const char *logStr)
{
	fprintf(stderr, "[SmartGlass %d] %s\n", level, logStr ? logStr : "");
}

void UnityBridge_NativeSmartGlass_GetVersion(str_cb versionFound)
{
	if (versionFound)
		versionFound(env_or("SMARTGLASS_APP_VERSION", "1.0.0"));
}

/* The on-screen keyboard: answers the next line of SMARTGLASS_TEXTFIELD_FILE, or cancels when there is none. */
void UnityBridge_NativeSmartGlass_TextField(const uint8_t *doneBytes, int doneLen, const uint8_t *cancelBytes, int cancelLen,
	const uint8_t *currentBytes, int currentLen, const uint8_t *defaultBytes, int defaultLen,
	int type, str_bool_cb textField)
{
	const char *path = getenv("SMARTGLASS_TEXTFIELD_FILE");
	FILE *f = path ? fopen(path, "r") : NULL;
	char buf[1024];
	int i, found = 0;

	for (i = 0; f && i <= s_textLine && fgets(buf, sizeof buf, f); i++)
		found = (i == s_textLine);
	if (f)
		fclose(f);
	if (!textField)
		return;
	if (!found)
	{
		textField("", 1);
		return;
	}
	s_textLine++;
	buf[strcspn(buf, "\r\n")] = 0;
	textField(buf, 0);
}
