/*
 * Stand-in for the Windows window-message calls of user32.dll (and setupapi's
 * CMP_WaitNoPendingInstallEvents) that the project makes, for Mono under X.
 *
 * A Mono form's handle is an X window, the child of the top-level window that carries the form's
 * text as WM_NAME. A message is delivered as the X ClientMessage "_SWF_PostMessageAtom"
 * (l[0] handle, l[1] msg, l[2] wParam, l[3] lParam), which Mono hands to the form's WndProc.
 * WM_COPYDATA's structure and bytes are copied into a region shared by every process that loads
 * this library, mapped at one fixed low address, so lParam points at the copy in the receiver too.
 * Delivery is not waited for: SendMessage returns 1 once the message is sent.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define WM_COPYDATA 0x004A
#define HWND_BROADCAST 0xffff
#define SHARED_ADDRESS ((void *)0x20000000)
#define SLOT_SIZE 4096
#define SLOT_COUNT 255

typedef struct {
	uintptr_t dwData;
	uint32_t cbData;
	void *lpData;
} COPYDATASTRUCT;

typedef struct {
	unsigned int next;
} SHARED_HEADER;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *display;
static char *shared;
static int x_error;

__attribute__((constructor)) static void map_shared(void)
{
	int fd = shm_open("/user32-standin-copydata", O_RDWR | O_CREAT, 0666);
	if (fd < 0)
		return;
	if (ftruncate(fd, SLOT_SIZE * (SLOT_COUNT + 1)) == 0) {
		void *p = mmap(SHARED_ADDRESS, SLOT_SIZE * (SLOT_COUNT + 1), PROT_READ | PROT_WRITE,
			       MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0);
		if (p == SHARED_ADDRESS)
			shared = p;
		else if (p != MAP_FAILED)
			munmap(p, SLOT_SIZE * (SLOT_COUNT + 1));
	}
	close(fd);
}

static int ignore_error(Display *d, XErrorEvent *e)
{
	x_error = 1;
	return 0;
}

/* Runs with the lock held; our own handler stands only while our requests are in flight. */
static int (*begin(void))(Display *, XErrorEvent *)
{
	if (!display)
		display = XOpenDisplay(NULL);
	x_error = 0;
	return XSetErrorHandler(ignore_error);
}

static void end(int (*old)(Display *, XErrorEvent *))
{
	if (display)
		XSync(display, False);
	XSetErrorHandler(old);
}

static Window first_child(Window w)
{
	Window root, parent, *children = NULL, found = 0;
	unsigned int n = 0;
	if (XQueryTree(display, w, &root, &parent, &children, &n) && n > 0)
		found = children[0];
	if (children)
		XFree(children);
	return found;
}

static void post(Window w, long msg, long wParam, long lParam)
{
	XEvent ev;
	memset(&ev, 0, sizeof ev);
	ev.xclient.type = ClientMessage;
	ev.xclient.display = display;
	ev.xclient.window = w;
	ev.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = (long)w;
	ev.xclient.data.l[1] = msg;
	ev.xclient.data.l[2] = wParam;
	ev.xclient.data.l[3] = lParam;
	XSendEvent(display, w, False, NoEventMask, &ev);
}

/* Copies a COPYDATASTRUCT and its bytes into the next shared slot; returns the copy's address. */
static intptr_t copy_data(const COPYDATASTRUCT *cds)
{
	if (!shared || !cds)
		return 0;
	SHARED_HEADER *header = (SHARED_HEADER *)shared;
	unsigned int slot = __sync_fetch_and_add(&header->next, 1) % SLOT_COUNT;
	char *base = shared + SLOT_SIZE * (slot + 1);
	COPYDATASTRUCT *copy = (COPYDATASTRUCT *)base;
	char *bytes = base + sizeof(COPYDATASTRUCT);
	uint32_t size = cds->cbData;
	if (size > SLOT_SIZE - sizeof(COPYDATASTRUCT) - 1)
		size = SLOT_SIZE - sizeof(COPYDATASTRUCT) - 1;
	if (cds->lpData)
		memcpy(bytes, cds->lpData, size);
	bytes[size] = 0;
	copy->dwData = cds->dwData;
	copy->cbData = size;
	copy->lpData = bytes;
	return (intptr_t)copy;
}

static intptr_t send(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
	pthread_mutex_lock(&lock);
	int (*old)(Display *, XErrorEvent *) = begin();
	intptr_t result = 0;
	if (display && hwnd) {
		if (msg == WM_COPYDATA)
			lParam = copy_data((const COPYDATASTRUCT *)lParam);
		if (hwnd == HWND_BROADCAST) {
			Window root, parent, *children = NULL;
			unsigned int n = 0;
			if (XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &n)) {
				for (unsigned int i = 0; i < n; i++) {
					Window child = first_child(children[i]);
					if (child)
						post(child, msg, wParam, lParam);
				}
			}
			if (children)
				XFree(children);
			result = 1;
		} else {
			post((Window)hwnd, msg, wParam, lParam);
			XSync(display, False);
			result = !x_error;
		}
	}
	end(old);
	pthread_mutex_unlock(&lock);
	return result;
}

unsigned int RegisterWindowMessage(const char *name)
{
	pthread_mutex_lock(&lock);
	int (*old)(Display *, XErrorEvent *) = begin();
	unsigned int msg = display ? 0xC000 + (XInternAtom(display, name, False) & 0x3FFF) : 0;
	end(old);
	pthread_mutex_unlock(&lock);
	return msg;
}

static Window find_titled(Window w, const char *title)
{
	Window root, parent, *children = NULL, found = 0;
	unsigned int n = 0;
	if (!XQueryTree(display, w, &root, &parent, &children, &n))
		return 0;
	for (unsigned int i = 0; i < n && !found; i++) {
		char *name = NULL;
		if (XFetchName(display, children[i], &name) && name) {
			if (strcmp(name, title) == 0)
				found = first_child(children[i]);
			XFree(name);
		}
	}
	if (children)
		XFree(children);
	return found;
}

intptr_t FindWindow(const char *className, const char *title)
{
	pthread_mutex_lock(&lock);
	int (*old)(Display *, XErrorEvent *) = begin();
	Window found = (display && title) ? find_titled(DefaultRootWindow(display), title) : 0;
	end(old);
	pthread_mutex_unlock(&lock);
	return (intptr_t)found;
}

intptr_t SendMessage(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
	return send(hwnd, msg, wParam, lParam);
}

intptr_t SendMessageTimeout(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam,
			    unsigned int flags, unsigned int timeout, intptr_t *result)
{
	intptr_t sent = send(hwnd, msg, wParam, lParam);
	if (result)
		*result = sent;
	return sent;
}

/* Nothing is ever pending here. */
unsigned int CMP_WaitNoPendingInstallEvents(unsigned int timeout)
{
	return 0;
}
