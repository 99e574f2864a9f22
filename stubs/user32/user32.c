/*
 * Stand-in for Windows' user32.dll under Mono on X11, with only the four functions the project
 * calls: RegisterHotKey and UnregisterHotKey (SystemHotKey) grab a key combination system-wide on
 * the X server and deliver WM_HOTKEY to the registering window; ShowWindow and SetWindowPos
 * (AniTransForm) show and place the form behind a window handle. Mono loads it as libuser32.so
 * for DllImport("user32.dll") from the exe's folder or LD_LIBRARY_PATH. It calls back into the
 * running Mono through its embedding API, whose symbols the host process provides.
 */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <pthread.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/class.h>
#include <mono/metadata/image.h>
#include <mono/metadata/object.h>
#include <mono/metadata/threads.h>

#define MAX_HOTKEYS 64
#define WM_HOTKEY 0x0312

typedef struct { int used; intptr_t hwnd; int id; unsigned vk, mods, xmods; KeyCode code; MonoDomain *domain; } HotKey;

static HotKey hotkeys[MAX_HOTKEYS];
static Display *dpy;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int grab_failed;
static XErrorHandler previous_handler;
static const unsigned ignored[4] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };

static MonoClass *forms_class(const char *name)
{
	MonoImage *image = mono_image_loaded("System.Windows.Forms");
	return image ? mono_class_from_name(image, "System.Windows.Forms", name) : NULL;
}

/* Control.FromHandle(hwnd), or NULL when no control has that handle. */
static MonoObject *control_from_handle(intptr_t hwnd, MonoClass **control)
{
	void *args[1] = { &hwnd };
	*control = forms_class("Control");
	if (!*control)
		return NULL;
	return mono_runtime_invoke(mono_class_get_method_from_name(*control, "FromHandle", 1), NULL, args, NULL);
}

int ShowWindow(intptr_t hwnd, int flags)
{
	MonoClass *control;
	MonoObject *target = control_from_handle(hwnd, &control);
	if (!target)
		return 0;
	/* SW_HIDE is 0; every other command here shows the window without activating it. */
	mono_runtime_invoke(mono_class_get_method_from_name(control, flags == 0 ? "Hide" : "Show", 0), target, NULL, NULL);
	return 1;
}

int SetWindowPos(intptr_t hwnd, int insertAfter, int x, int y, int cx, int cy, unsigned flags)
{
	MonoClass *control;
	MonoObject *target = control_from_handle(hwnd, &control);
	void *args[4] = { &x, &y, &cx, &cy };
	if (!target)
		return 0;
	mono_runtime_invoke(mono_class_get_method_from_name(control, "SetBounds", 4), target, args, NULL);
	return 1;
}

typedef struct { intptr_t hwnd, wparam, lparam; MonoDomain *domain; } Post;

/* A short-lived attached thread for each message, so that no thread of ours holds Mono at exit.
 * It enters the application domain that registered the hot key, where that window lives. */
static void *post_hotkey(void *data)
{
	Post *post = data;
	int msg = WM_HOTKEY;
	void *args[4] = { &post->hwnd, &msg, &post->wparam, &post->lparam };
	MonoThread *thread = mono_thread_attach(post->domain);
	MonoClass *xplat = forms_class("XplatUI");
	if (xplat)
		mono_runtime_invoke(mono_class_get_method_from_name(xplat, "PostMessage", 4), NULL, args, NULL);
	mono_thread_detach(thread);
	free(post);
	return NULL;
}

static void *read_keys(void *unused)
{
	XEvent ev;
	struct pollfd fd = { ConnectionNumber(dpy), POLLIN, 0 };
	for (;;) {
		pthread_mutex_lock(&lock);
		while (XPending(dpy)) {
			XNextEvent(dpy, &ev);
			if (ev.type != KeyPress)
				continue;
			unsigned state = ev.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask);
			for (int i = 0; i < MAX_HOTKEYS; i++) {
				HotKey *k = &hotkeys[i];
				if (k->used && k->code == ev.xkey.keycode && k->xmods == state) {
					Post *post = malloc(sizeof(Post));
					pthread_t t;
					post->hwnd = k->hwnd;
					post->wparam = k->id;
					post->lparam = k->mods | (k->vk << 16);
					post->domain = k->domain;
					pthread_create(&t, NULL, post_hotkey, post);
					pthread_detach(t);
				}
			}
		}
		pthread_mutex_unlock(&lock);
		poll(&fd, 1, 200);
	}
	return NULL;
}

static int on_error(Display *d, XErrorEvent *e)
{
	if (d != dpy)
		return previous_handler ? previous_handler(d, e) : 0;
	if (e->error_code == BadAccess)
		grab_failed = 1;
	return 0;
}

/* The keys HotKeyDialog offers, from Windows virtual-key codes to X keysyms. */
static KeySym keysym_for(unsigned vk)
{
	if (vk >= 'A' && vk <= 'Z')
		return XK_a + (vk - 'A');
	if (vk >= 0x70 && vk <= 0x7B)
		return XK_F1 + (vk - 0x70);
	switch (vk) {
	case 0x08: return XK_BackSpace;
	case 0x21: return XK_Prior;
	case 0x22: return XK_Next;
	case 0x23: return XK_End;
	case 0x24: return XK_Home;
	case 0x25: return XK_Left;
	case 0x26: return XK_Up;
	case 0x27: return XK_Right;
	case 0x28: return XK_Down;
	case 0x2D: return XK_Insert;
	case 0x2E: return XK_Delete;
	}
	return NoSymbol;
}

/* Grabs (or releases) every variant of the combination, with CapsLock and NumLock on or off. */
static int grab(KeyCode code, unsigned xmods, int on)
{
	Window root = DefaultRootWindow(dpy);
	grab_failed = 0;
	previous_handler = XSetErrorHandler(on_error);
	for (int i = 0; i < 4; i++) {
		if (on)
			XGrabKey(dpy, code, xmods | ignored[i], root, False, GrabModeAsync, GrabModeAsync);
		else
			XUngrabKey(dpy, code, xmods | ignored[i], root);
	}
	XSync(dpy, False);
	XSetErrorHandler(previous_handler);
	return !grab_failed;
}

int RegisterHotKey(intptr_t hwnd, int id, unsigned mods, unsigned vk)
{
	int result = 0, slot = -1;
	pthread_mutex_lock(&lock);
	if (!dpy) {
		pthread_t t;
		dpy = XOpenDisplay(NULL);
		if (!dpy) {
			pthread_mutex_unlock(&lock);
			return 0;
		}
		pthread_create(&t, NULL, read_keys, NULL);
		pthread_detach(t);
	}
	unsigned xmods = ((mods & 1) ? Mod1Mask : 0) | ((mods & 2) ? ControlMask : 0) |
		((mods & 4) ? ShiftMask : 0) | ((mods & 8) ? Mod4Mask : 0);
	KeySym sym = keysym_for(vk);
	KeyCode code = sym == NoSymbol ? 0 : XKeysymToKeycode(dpy, sym);
	for (int i = 0; i < MAX_HOTKEYS; i++) {
		HotKey *k = &hotkeys[i];
		if (k->used && ((k->hwnd == hwnd && k->id == id) || (k->code == code && k->xmods == xmods)))
			code = 0;
		if (!k->used && slot < 0)
			slot = i;
	}
	if (code != 0 && slot >= 0) {
		if (grab(code, xmods, 1)) {
			hotkeys[slot] = (HotKey){ 1, hwnd, id, vk, mods, xmods, code, mono_domain_get() };
			result = 1;
		} else {
			grab(code, xmods, 0);
		}
	}
	pthread_mutex_unlock(&lock);
	return result;
}

int UnregisterHotKey(intptr_t hwnd, int id)
{
	int result = 0;
	pthread_mutex_lock(&lock);
	for (int i = 0; i < MAX_HOTKEYS; i++) {
		HotKey *k = &hotkeys[i];
		if (k->used && k->hwnd == hwnd && k->id == id) {
			grab(k->code, k->xmods, 0);
			k->used = 0;
			result = 1;
		}
	}
	pthread_mutex_unlock(&lock);
	return result;
}
