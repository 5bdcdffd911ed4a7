/* STAND-IN for Windows' user32 SendMessage as TreeViewExtender uses it on tree-view items:
 * TVM_SETITEM keeps the state bits it is given (per window and item), TVM_GETITEM gives them
 * back. An item never set reads as an unchecked box (state image 1), as in a tree with check
 * boxes. Mono's own user32 answers 0 to every message. Built to libuser32.so beside Ixnelix.exe. */
#include <stdint.h>
#include <stdlib.h>

#define TVM_GETITEMA 0x110C
#define TVM_SETITEMA 0x110D
#define TVM_GETITEMW 0x113E
#define TVM_SETITEMW 0x113F
#define TVIF_STATE 0x0008
#define UNCHECKED_BOX 0x1000

typedef struct {
	unsigned int mask;
	void *hItem;
	unsigned int state;
	unsigned int stateMask;
} TVITEM_HEAD;

typedef struct {
	void *hwnd, *item;
	unsigned int state;
} ITEM_STATE;

static ITEM_STATE *items;
static size_t count, capacity;

static ITEM_STATE *find(void *hwnd, void *item, int create)
{
	size_t i;
	for (i = 0; i < count; i++)
		if (items[i].hwnd == hwnd && items[i].item == item)
			return &items[i];
	if (!create)
		return NULL;
	if (count == capacity) {
		capacity = capacity ? capacity * 2 : 64;
		items = realloc(items, capacity * sizeof *items);
	}
	items[count].hwnd = hwnd;
	items[count].item = item;
	items[count].state = UNCHECKED_BOX;
	return &items[count++];
}

intptr_t SendMessage(void *hwnd, int msg, intptr_t wparam, void *lparam)
{
	TVITEM_HEAD *tv = lparam;
	ITEM_STATE *s;
	if (!tv || !(tv->mask & TVIF_STATE))
		return 0;
	switch (msg) {
	case TVM_SETITEMA:
	case TVM_SETITEMW:
		s = find(hwnd, tv->hItem, 1);
		s->state = (s->state & ~tv->stateMask) | (tv->state & tv->stateMask);
		return 1;
	case TVM_GETITEMA:
	case TVM_GETITEMW:
		s = find(hwnd, tv->hItem, 0);
		tv->state = (s ? s->state : UNCHECKED_BOX) & tv->stateMask;
		return 1;
	}
	return 0;
}

intptr_t SendMessageW(void *hwnd, int msg, intptr_t wparam, void *lparam)
{
	return SendMessage(hwnd, msg, wparam, lparam);
}
