/* Plain stand-in for the native games library (libtest1), which dispatcher1 loads.
 * Four small games behind the D1OP protocol of src/Assets/interop/D1OP.cs: ski, truk, pop and lander.
 * A game is computed from its input alone (its randomness comes from a seed that RESET sets), draws
 * into a 160x160 indexed frame, and reports what happens as "key:value;key:value" results.
 * Exports: entrypoint(op,arg), gameinfo(gameno), setanalog(channel,value), settouch(x,y,down),
 * rendercolor(rgba,span,rows). */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

enum { GETVERSION = 1, GETMAXGAMES, SETGAMENO, RESET, GETAPPNAME, GETRESOLUTIONS, GETSOUNDLIST,
	GETHELP, SETRESOLUTION, GETDATA, REWINDDATA, WRITE1DATA, GAIN, LOSE, UNICODE, HARDKEYS,
	TOUCHINFO, ANALOG, ONEFRAME, MAXIMUM };
enum { UP = 2, DOWN = 4, LEFT = 8, RIGHT = 16, FIRE2 = 32, FIRE1 = 64 };	/* HARDKEY */
enum { TITLE, PLAY, OVER };
#define W 160	/* every game draws a 160x160 frame, scaled to the chosen resolution */
#define H 160
#define N 8	/* objects per game */
#define NGAMES 4

typedef struct {
	const char *sku, *name, *info, *help, *sounds, *labels, *motion8, *hint;
	int fps, lives, res[4];	/* one or two resolutions: w,h,w,h */
	unsigned pal[8];	/* 0 background, 1 text, 2 title, 3..7 the game's own */
	void (*start)(void), (*frame)(void), (*draw)(void);
	int (*cheat)(int c);
} Def;

typedef struct {
	const Def *d;
	int mode, t, score, hi, lives, level, fps, cheated, res, dpos;
	unsigned seed;
	int x, y, vx, vy, fuel, n, flag;
	int ox[N], oy[N], ov[N], ow[N], ok[N];
	unsigned char data[8];
} Game;

static Game games[NGAMES], *G = games;
static int keys, prevkeys, press, uni, tx, ty, touch, prevtouch, tap, afresh[4];
static float analog[4];
static unsigned char fb[W * H];
static char out[4096], later[4096];	/* later: RESET's results, handed on with the next ONEFRAME */
static int outn;

/* ---- results ---- */
static void add(const char *f, ...)
{
	va_list ap;
	int room = (int)sizeof out - outn - 2, k;
	if (room <= 0) return;
	if (outn) out[outn++] = ';';
	va_start(ap, f);
	k = vsnprintf(out + outn, room + 1, f, ap);
	va_end(ap);
	outn += k < room ? k : room;
}

static unsigned colour(int i)
{
	if (i < 8) return G->d->pal[i];
	return (i >> 5) * 255 / 7 << 16 | ((i >> 2) & 7) * 255 / 7 << 8 | (i & 3) * 85;	/* RGB332 */
}

static int rnd(int n)
{
	G->seed = G->seed * 1103515245u + 12345u;
	return (int)((G->seed >> 16) % (unsigned)n);
}

/* ---- drawing ---- */
static void rect(int x, int y, int w, int h, int c)
{
	int i, j;
	if (x < 0) { w += x; x = 0; }
	if (y < 0) { h += y; y = 0; }
	if (x + w > W) w = W - x;
	if (y + h > H) h = H - y;
	for (j = 0; j < h; j++)
		for (i = 0; i < w; i++)
			fb[(y + j) * W + x + i] = (unsigned char)c;
}

static const char glyphs[] = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ:-!.?";
static const unsigned short font[] = {	/* 3x5, one octal digit a row */
	075557, 026227, 071747, 071717, 055711, 074717, 074757, 071122, 075757, 075717,
	025755, 065656, 034443, 065556, 074647, 074644, 034553, 055755, 072227, 011152,
	055655, 044447, 057755, 065555, 025552, 065644, 025563, 065655, 034216, 072222,
	055557, 055552, 055775, 055255, 055222, 071247, 002020, 000700, 022202, 000002, 071202 };

static void text(int x, int y, int s, int c, const char *str)
{
	for (; *str; str++, x += 4 * s) {
		const char *p = strchr(glyphs, toupper((unsigned char)*str));
		int b;
		if (*str == ' ' || !p) continue;
		for (b = 0; b < 15; b++)
			if (font[p - glyphs] >> (14 - b) & 1) rect(x + b % 3 * s, y + b / 3 * s, s, s, c);
	}
}

static const char *fmt(const char *f, ...)
{
	static char s[40];
	va_list ap;
	va_start(ap, f);
	vsnprintf(s, sizeof s, f, ap);
	va_end(ap);
	return s;
}

static void ctext(int y, int s, int c, const char *str) { text((W - (int)strlen(str) * 4 * s + s) / 2, y, s, c, str); }
static void rtext(const char *str) { text(W - 2 - (int)strlen(str) * 4 + 1, 2, 1, 1, str); }

static int lx(void) { return tx * W / G->d->res[G->res * 2]; }	/* touch in frame pixels */
static int ly(void) { return ty * H / G->d->res[G->res * 2 + 1]; }

/* left/right from keys, or from a touch left or right of the middle */
static int steer(void)
{
	if (keys & (LEFT | RIGHT) || !touch) return keys & (LEFT | RIGHT);
	return lx() < W / 2 - 4 ? LEFT : lx() > W / 2 + 4 ? RIGHT : 0;
}

/* ---- ski: down the slope between trees and through gates ---- */
#define SKIY 36
static void ski_place(int i)
{
	G->ox[i] = 8 + rnd(W - 56);
	G->ok[i] = rnd(3) == 0;	/* a gate, else a tree */
	G->ow[i] = 44 - (G->level < 10 ? G->level * 2 : 20);
	G->ov[i] = 0;
}

static void ski_start(void)
{
	int i;
	G->x = W / 2 << 4;
	G->vx = 0;
	for (i = 0; i < N; i++) { G->oy[i] = (H + 20 + i * 24) << 4; ski_place(i); }
}

static void ski_frame(void)
{
	int i, k = steer(), px, speed = 16 + G->level * 4 + (keys & FIRE1 ? 12 : 0);	/* 1/16 px a frame */
	if (G->n) { G->n--; speed = 8; }	/* getting up after a crash */
	G->vx = k & LEFT ? G->vx - 4 : k & RIGHT ? G->vx + 4 : G->vx * 7 / 8;
	G->vx = G->vx < -40 ? -40 : G->vx > 40 ? 40 : G->vx;
	G->x += G->vx;
	G->x = G->x < 4 << 4 ? 4 << 4 : G->x > (W - 4) << 4 ? (W - 4) << 4 : G->x;
	px = G->x >> 4;
	G->score += keys & FIRE1 ? 2 : 1;
	G->level = 1 + G->score / 500;
	for (i = 0; i < N; i++) {
		int oy = (G->oy[i] -= speed) >> 4, ox = G->ox[i];
		if (oy < -16) { G->oy[i] += N * 24 << 4; ski_place(i); continue; }
		if (G->ok[i]) {
			if (!G->ov[i] && oy < SKIY) {
				G->ov[i] = 1;
				if (px > ox && px < ox + G->ow[i]) { G->score += 50; add("snd:ski_gate"); }
			}
		} else if (!G->n && abs(px - ox) < 6 && oy > SKIY - 10 && oy < SKIY + 8) {
			G->lives--;
			G->n = 45;
			G->vx = 0;
			add("snd:ski_crash");
		}
	}
}

static void ski_draw(void)
{
	int i, x = G->x >> 4;
	for (i = 0; i < N; i++) {
		int ox = G->ox[i], y = G->oy[i] >> 4;
		if (G->ok[i]) { rect(ox - 1, y - 8, 2, 8, 6); rect(ox + G->ow[i] - 1, y - 8, 2, 8, 7); continue; }
		rect(ox - 1, y - 10, 2, 2, 3); rect(ox - 3, y - 8, 6, 3, 3); rect(ox - 5, y - 5, 10, 3, 3); rect(ox - 1, y - 2, 2, 3, 4);
	}
	if (!(G->n & 4)) { rect(x - 2, SKIY - 8, 4, 6, 5); rect(x - 3, SKIY - 2, 2, 4, 1); rect(x + 1, SKIY - 2, 2, 4, 1); }
	rtext(fmt("SKIERS %d", G->lives));
}

static int ski_cheat(int c)
{
	if (c == 'L') { G->lives += 3; return 1; }
	if (c == 'S') { G->fps = 15; add("fps:15"); return 1; }
	return 0;
}

/* ---- truk: up the highway, jumping the traffic ---- */
static void truk_place(int i)
{
	G->ox[i] = 35 + 30 * rnd(4);
	G->ov[i] = 24 + rnd(16) + G->level * 4;
	G->ok[i] = 0;
}

static void truk_start(void)
{
	int i;
	G->x = W / 2 << 4;
	G->n = 0;
	for (i = 0; i < N; i++) { G->oy[i] = -((20 + i * 40) << 4); truk_place(i); }
}

static void truk_frame(void)
{
	int i, k = steer(), x;
	G->x += k & LEFT ? -32 : k & RIGHT ? 32 : 0;
	G->x = G->x < 26 << 4 ? 26 << 4 : G->x > 134 << 4 ? 134 << 4 : G->x;
	x = G->x >> 4;
	if (G->n) G->n--;
	else if (press & FIRE1) { G->n = 18; add("snd:truk_jump"); }
	G->score++;
	G->level = 1 + G->score / 400;
	for (i = 0; i < N; i++) {
		int y = (G->oy[i] += G->ov[i]) >> 4;
		if (y > H + 20) {
			if (G->ok[i]) G->score += 25;
			G->oy[i] -= N * 40 << 4;
			truk_place(i);
		} else if (abs(G->ox[i] - x) < 11 && y + 16 > 128 && y < 148) {
			if (G->n) G->ok[i] = 1;
			else if (!G->ok[i]) { G->lives = 0; add("snd:truk_crash"); }
		}
	}
}

static void truk_draw(void)
{
	int i, y, x = G->x >> 4, up = G->n ? 6 : 0;
	rect(20, 0, 120, H, 3);
	for (i = 50; i < 140; i += 30)
		for (y = G->t * 4 % 20 - 20; y < H; y += 20) rect(i - 1, y, 2, 10, 4);
	for (i = 0; i < N; i++) rect(G->ox[i] - 5, G->oy[i] >> 4, 10, 16, 6 + (i & 1));
	if (up) rect(x - 6, 128, 12, 20, 0x49);	/* shadow */
	rect(x - 6 - up / 3, 128 - up, 12 + up / 3 * 2, 20 + up / 3, 5);
	rect(x - 4, 129 - up, 8, 5, 1);
}

/* ---- pop: swat the flies before the clock runs out ---- */
static void pop_level(void)
{
	int i, sp = 8 + G->level * 4;
	for (i = 0; i < N; i++) {
		G->ok[i] = i < 2 + G->level;
		G->ox[i] = (10 + rnd(W - 20)) << 4;
		G->oy[i] = (20 + rnd(H - 30)) << 4;
		G->ov[i] = rnd(2 * sp + 1) - sp;
		G->ow[i] = rnd(2 * sp + 1) - sp;
	}
}

static void pop_start(void)
{
	G->x = W / 2;
	G->y = H / 2;
	G->fuel = 60 * G->fps;	/* frames left */
	G->flag = 0;	/* big swatter */
	pop_level();
}

static void pop_frame(void)
{
	int i, hits = 0, alive = 0, swat = press & FIRE1, r = G->flag ? 16 : 8, sp = 8 + G->level * 4;
	G->x += keys & LEFT ? -4 : keys & RIGHT ? 4 : 0;
	G->y += keys & UP ? -4 : keys & DOWN ? 4 : 0;
	if (uni >= '1' && uni <= '9') {	/* the keypad, as motion8 sends it */
		int k = uni - '1';
		G->x += (k % 3 - 1) * 12;
		G->y += (1 - k / 3) * 12;
		swat |= k == 4;
	}
	if (tap) { G->x = lx(); G->y = ly(); swat = 1; }
	G->x = G->x < 0 ? 0 : G->x >= W ? W - 1 : G->x;
	G->y = G->y < 10 ? 10 : G->y >= H ? H - 1 : G->y;
	if (G->n) G->n--;
	for (i = 0; i < N; i++) {
		if (!G->ok[i]) continue;
		if (rnd(10) == 0) { G->ov[i] = rnd(2 * sp + 1) - sp; G->ow[i] = rnd(2 * sp + 1) - sp; }
		G->ox[i] += G->ov[i];
		G->oy[i] += G->ow[i];
		if (G->ox[i] < 4 << 4 || G->ox[i] > (W - 4) << 4) G->ov[i] = -G->ov[i], G->ox[i] += 2 * G->ov[i];
		if (G->oy[i] < 14 << 4 || G->oy[i] > (H - 4) << 4) G->ow[i] = -G->ow[i], G->oy[i] += 2 * G->ow[i];
		if (swat && abs((G->ox[i] >> 4) - G->x) <= r && abs((G->oy[i] >> 4) - G->y) <= r) {
			G->ok[i] = 0;
			G->score += 10 * G->level;
			hits++;
		}
		alive += G->ok[i];
	}
	if (swat) { G->n = 3; add(hits ? "snd:pop_swat#" : "snd:pop_miss"); }
	if (!alive) {
		G->level++;
		G->fuel += 10 * G->fps;
		pop_level();
		add("log:pop: level %d", G->level);
	}
	if (--G->fuel <= 0) G->lives = 0;
}

static void pop_draw(void)
{
	int i, r = G->flag ? 16 : 8;
	for (i = 0; i < N; i++) {
		int x = G->ox[i] >> 4, y = G->oy[i] >> 4;
		if (!G->ok[i]) continue;
		rect(x - 1, y - 1, 3, 3, 3);
		rect(x - 3, y - 2 - (G->t & 1), 2, 2, 4);
		rect(x + 2, y - 2 - (G->t & 1), 2, 2, 4);
	}
	if (G->n) rect(G->x - r, G->y - r, 2 * r + 1, 2 * r + 1, 5);
	rect(G->x - r, G->y, 2 * r + 1, 1, 7);
	rect(G->x, G->y - r, 1, 2 * r + 1, 7);
	rtext(fmt("TIME %d", (G->fuel + G->fps - 1) / G->fps));
}

static int pop_cheat(int c)
{
	if (c == 'T') { G->fuel += 30 * G->fps; return 1; }
	if (c == 'B') { G->flag = 1; return 1; }
	return 0;
}

/* ---- lander: down to the pad on the analog channels, keys or touch ---- */
#define GROUND 150
static void lander_round(void)
{
	G->x = (20 + rnd(W - 40)) << 4;
	G->y = 16 << 4;
	G->vx = rnd(17) - 8;
	G->vy = 0;
	G->ow[0] = 44 - G->level * 4 < 16 ? 16 : 44 - G->level * 4;
	G->ox[0] = 4 + rnd(W - 8 - G->ow[0]);
}

static void lander_start(void)
{
	G->fuel = 1000;
	G->flag = 0;	/* low gravity */
	lander_round();
}

static void lander_frame(void)
{
	int px = G->x >> 4, py = G->y >> 4, thr = 0, side = 0, pad = G->ox[0];
	if (keys & (FIRE1 | UP)) thr = 100;
	if (afresh[1]) thr = (int)(analog[1] * 100);
	if (touch && ly() < py - 8) thr = 100;
	if (keys & FIRE2) thr = 200;	/* emergency power */
	side = keys & LEFT ? -1 : keys & RIGHT ? 1 : 0;
	if (afresh[0]) side = (int)((analog[0] - 0.5f) * 4.9f);
	if (touch && !side) side = lx() < px - 8 ? -1 : lx() > px + 8 ? 1 : 0;
	if (G->fuel <= 0) thr = side = 0;
	G->fuel -= thr / 50 + (thr > 100 ? 4 : 0) + (side != 0);
	if (thr && G->t % 8 == 0) add("snd:lander_thrust:%d", thr > 100 ? 80 : 40);
	G->n = thr;
	G->vy += (G->flag && G->t & 1 ? 0 : 1 + G->level / 3) - thr * 3 / 100;
	G->vx += side;
	G->vx = G->vx < -48 ? -48 : G->vx > 48 ? 48 : G->vx;
	G->x = (G->x + G->vx + (W << 4)) % (W << 4);
	G->y += G->vy;
	if (G->y < 0) G->y = G->vy = 0;
	px = G->x >> 4;
	if ((G->y >> 4) + 4 < GROUND) return;
	if (px - 4 >= pad && px + 4 <= pad + G->ow[0] && G->vy <= 20 && abs(G->vx) <= 12) {
		G->score += 50 * G->level + (G->fuel > 0 ? G->fuel / 10 : 0);
		G->level++;
		G->fuel = G->fuel + 200 > 1000 ? 1000 : G->fuel + 200;
		add("snd:lander_land");
	} else {
		G->lives--;
		add("snd:lander_crash");
	}
	lander_round();
}

static void lander_draw(void)
{
	int x = G->x >> 4, y = G->y >> 4;
	rect(0, GROUND, W, H - GROUND, 3);
	rect(G->ox[0], GROUND - 1, G->ow[0], 3, 4);
	rect(x - 3, y - 4, 6, 6, 5);
	rect(x - 5, y + 2, 2, 3, 5);
	rect(x + 3, y + 2, 2, 3, 5);
	if (G->n) rect(x - 1, y + 2, 2, 2 + G->n / 25, 6);
	rect(2, 10, G->fuel > 0 ? G->fuel * 60 / 1000 : 0, 3, 7);
	rtext(fmt("SHIPS %d", G->lives));
}

static int lander_cheat(int c)
{
	if (c == 'F') { G->fuel = 1000; return 1; }
	if (c == 'G') { G->flag = 1; return 1; }
	return 0;
}

static const Def defs[NGAMES] = {
	{ "ski", "Ski Run", "sku:ski;scheme:lr1;controls:left+right+fire1;cheat:L,Three more skiers;cheat:S,Slow motion",
		"Ski down the slope. Steer with LEFT and RIGHT, hold FIRE to tuck for speed. "
		"Pass between the flags of a gate for 50 points, a tree costs a skier. Three skiers a run.",
		"game_start:1\tgame_over:2\tcheat:3\tski_gate:4\tski_crash:5", "keylabel:5,tuck", NULL, "PRESS FIRE",
		30, 3, { 160, 160, 320, 320 }, { 0xF4F8FF, 0x203060, 0xC02020, 0x207030, 0x704020, 0x2040D0, 0xE03030, 0x3050E0 },
		ski_start, ski_frame, ski_draw, ski_cheat },
	{ "truk", "Monster Truk", "sku:truk;scheme:dpad2+1;controls:left+right+fire1",
		"Drive the monster truk up the highway. Steer with LEFT and RIGHT and press FIRE to jump "
		"the traffic: 25 points for each car cleared. One crash ends the run.",
		"game_start:1\tgame_over:2\ttruk_jump:3\ttruk_crash:4", "keylabel:5,jump", NULL, "PRESS FIRE",
		20, 1, { 160, 160 }, { 0x2E7D32, 0xFFFFFF, 0xFFD000, 0x505050, 0xE0E0E0, 0xFF8000, 0xD02020, 0x20C0D0 },
		truk_start, truk_frame, truk_draw, NULL },
	{ "pop", "Pop Flies", "sku:pop;scheme:keypad+1;controls:up+down+left+right+fire1;cheat:T,30 more seconds;cheat:B,Big swatter",
		"Swat the flies before the clock runs out. Move the swatter with the arrows or the keypad (1-9, 5 swats) "
		"and press FIRE to swat, or tap a fly. A clear screen brings the next level and ten more seconds. "
		"Press RETURN to start.",
		"game_start:1\tgame_over:2\tcheat:3\tpop_swat#:4\tpop_miss:5", "keylabel:5,swat", "89632147", "PRESS RETURN",
		15, 1, { 160, 160 }, { 0xE8F0D8, 0x202020, 0x8020A0, 0x101010, 0xA0C8F0, 0xE02020, 0x60A020, 0x2060C0 },
		pop_start, pop_frame, pop_draw, pop_cheat },
	{ "lander", "Lunar Lander", "sku:lander;scheme:lunar2;controls:analog0+analog1+fire2;cheat:F,Refuel;cheat:G,Low gravity",
		"Land gently on the yellow pad. Throttle with the vertical slider (or FIRE or UP), drift with the "
		"horizontal slider (or LEFT and RIGHT), FIRE2 for emergency power, or touch above or beside the ship. "
		"Watch the fuel.",
		"game_start:1\tgame_over:2\tcheat:3\tlander_thrust:4\tlander_land:5\tlander_crash:6",
		"keylabel:4,emerg;keylabel:5,power", NULL, "PRESS FIRE",
		30, 3, { 160, 160, 320, 320 }, { 0x000010, 0xFFFFFF, 0x40FF40, 0x808080, 0xFFE000, 0xD0D0E0, 0xFF8020, 0x20C0FF },
		lander_start, lander_frame, lander_draw, lander_cheat },
};

/* ---- the life of a game ---- */
static void begin(void)
{
	const Def *d = G->d;
	G->seed ^= (unsigned)G->t * 2654435761u;	/* how long the title showed */
	G->mode = PLAY;
	G->t = G->score = G->cheated = G->n = 0;
	G->level = 1;
	G->lives = d->lives;
	G->fps = d->fps;
	d->start();
	add("fps:%d", G->fps);
	add("snd:game_start");
	add("appevent:startgame/sku:%s", d->sku);
	if (d->motion8) add("motion8:%s", d->motion8);
}

static void leave(int mode)
{
	if (G->mode == PLAY && G->d->motion8) add("motion8:");
	G->mode = mode;
	G->t = 0;
}

static void over(void)
{
	const Def *d = G->d;
	leave(OVER);
	add("snd:game_over");
	add("appevent:finishgame/sku:%s/score:%d", d->sku, G->cheated ? 0 : G->score);
	if (G->cheated) add("log:%s: score %d not kept, cheats were used", d->sku, G->score);
	else if (G->score > G->hi) { G->hi = G->score; add("appevent:highscore/sku:%s/score:%d", d->sku, G->hi); }
}

static void reset(int fresh)
{
	const Def *d = G->d;
	int hi = G->hi, res = G->res;
	uni = 0;	/* a character no frame has read is not the next game's */
	if (!fresh && G->mode == PLAY) { begin(); return; }	/* back to the start of the game */
	memset(G, 0, sizeof *G);
	G->d = d;
	G->res = res;
	G->hi = fresh ? 0 : hi;
	G->fps = d->fps;
	G->seed = 19770101u + (unsigned)(G - games);
	add("playing:0");
}

static void oneframe(void)
{
	const Def *d = G->d;
	press = keys & ~prevkeys;
	tap = touch && !prevtouch;
	G->t++;
	if (uni && G->mode == PLAY && d->cheat && d->cheat(uni)) {
		G->cheated = 1;
		add("snd:cheat");
		add("log:%s: cheat %c used", d->sku, uni);
	}
	if (G->mode == TITLE) {
		if (uni == '?' || (tap && ly() >= 140)) add("url:http://www.studio.example/anthology/%s", d->sku);
		else if (uni == 13 || press & FIRE1 || tap) begin();
	} else if (G->mode == PLAY) {
		d->frame();
		if (G->lives <= 0) over();
	} else if (G->t > 3 * G->fps || (G->t > G->fps && (press & FIRE1 || uni == 13))) leave(TITLE);
	add("playing:%d", G->mode == PLAY);
	uni = 0;
	prevkeys = keys;
	prevtouch = touch;
	afresh[0] = afresh[1] = afresh[2] = afresh[3] = 0;
}

static void draw(void)
{
	const Def *d = G->d;
	rect(0, 0, W, H, 0);
	if (G->mode == TITLE) {
		ctext(30, strlen(d->name) > 9 ? 3 : 4, 2, d->name);
		ctext(80, 1, 1, d->hint);
		ctext(96, 1, 1, fmt("HI %d", G->hi));
		ctext(148, 1, 1, "? OR TAP HERE: WEB PAGE");
		return;
	}
	d->draw();
	text(2, 2, 1, 1, fmt("%d", G->score));
	if (G->mode == OVER) {
		ctext(60, 2, 2, "GAME OVER");
		ctext(80, 1, 1, fmt("SCORE %d", G->score));
		if (G->score == G->hi && G->score && !G->cheated) ctext(92, 1, 1, "NEW HIGH SCORE!");
	}
}

/* ---- exports ---- */
const char *entrypoint(int op, int arg)
{
	const Def *d = G->d;
	int i, sum = 0x5A;
	outn = 0;
	out[0] = 0;
	switch (op) {
	case GETVERSION:
		add("version:stub 1.0");
		if (arg > 0 && outn >= arg) out[outn = arg - 1] = 0;
		break;
	case GETMAXGAMES: add("maxgames:%d", NGAMES); break;
	case SETGAMENO:
		if (arg < 0 || arg >= NGAMES) { add("err:no game %d", arg); break; }
		G = &games[arg];
		add("gameno:%d", arg);
		break;
	case RESET:
		reset(arg == 1);
		if (arg != 1) { strcpy(later, out); outn = 0; out[0] = 0; }
		break;
	case GETAPPNAME: add("appname:%s", d->name); break;
	case GETRESOLUTIONS:
		add("Palm:%d,%d", d->res[0], d->res[1]);
		if (d->res[2]) outn += sprintf(out + outn, "\tDouble:%d,%d", d->res[2], d->res[3]);
		break;
	case GETSOUNDLIST: add("%s", d->sounds); break;
	case GETHELP: add("%s", d->help); break;
	case SETRESOLUTION:
		if (arg < 1 || arg > (d->res[2] ? 2 : 1)) { add("err:no resolution %d", arg); break; }
		G->res = arg - 1;
		add("resolution:%d,%d", d->res[G->res * 2], d->res[G->res * 2 + 1]);
		break;
	case GETDATA:	/* the high score, big end first, and a check byte; each byte as two letters */
		for (i = 0; i < 5; i++) {
			unsigned b = i < 4 ? (unsigned)G->hi >> (24 - 8 * i) & 255 : (unsigned)sum & 255;
			sum += b;
			out[outn++] = (char)('A' + (b >> 4));
			out[outn++] = (char)('a' + (b & 15));
		}
		out[outn] = 0;
		break;
	case REWINDDATA: G->dpos = 0; break;
	case WRITE1DATA:
		if (G->dpos < (int)sizeof G->data) G->data[G->dpos] = (unsigned char)arg;
		G->dpos++;
		break;
	case GAIN:
		if (G->dpos) {	/* a data block was written back */
			for (i = 0; i < 4; i++) sum += G->data[i];
			if (G->dpos == 5 && (sum & 255) == G->data[4])
				G->hi = (int)((unsigned)G->data[0] << 24 | G->data[1] << 16 | G->data[2] << 8 | G->data[3]);
			else add("err:%s: saved data is damaged, high score cleared", d->sku);
			G->dpos = 0;
		}
		add("setpalette:");
		for (i = 0; i < 256; i++) outn += sprintf(out + outn, "%06X", colour(i));
		add("fps:%d", G->fps);
		add("%s", d->labels);
		add("playing:%d", G->mode == PLAY);
		if (d->motion8 && G->mode == PLAY) add("motion8:%s", d->motion8);
		break;
	case LOSE:
		leave(TITLE);
		add("playing:0");
		break;
	case UNICODE: uni = arg; break;
	case HARDKEYS: keys = arg; break;
	case TOUCHINFO:
		if (touch) add("touch:%d,%d", tx, ty);
		else add("touch:");
		break;
	case ANALOG: add("analog:%.3f", arg >= 0 && arg < 4 ? analog[arg] : 0.0f); break;
	case ONEFRAME:
		add("%s", later);
		later[0] = 0;
		oneframe();
		break;
	case 0: break;
	default: add("err:unknown op %d", op); break;
	}
	return out;
}

/* what no D1OP answers: "sku:..;scheme:..;controls:a+b;cheat:K,description" */
const char *gameinfo(int gameno)
{
	return gameno >= 0 && gameno < NGAMES ? defs[gameno].info : "";
}

void setanalog(int channel, float value)
{
	if (channel < 0 || channel >= 4) return;
	analog[channel] = value;
	afresh[channel] = 1;
}

/* x,y in pixels of the chosen resolution, top left origin */
void settouch(int x, int y, int down)
{
	tx = x;
	ty = y;
	touch = down;
}

/* the current game at its resolution into RGBA bytes: top row first, rows span pixels apart */
void rendercolor(unsigned char *rgba, int span, int rows)
{
	const Def *d = G->d;
	int w = d->res[G->res * 2], h = d->res[G->res * 2 + 1], x, y;
	draw();
	for (y = 0; y < h && y < rows; y++)
		for (x = 0; x < w && x < span; x++) {
			unsigned c = colour(fb[y * H / h * W + x * W / w]);
			unsigned char *p = rgba + 4 * (y * span + x);
			p[0] = (unsigned char)(c >> 16);
			p[1] = (unsigned char)(c >> 8);
			p[2] = (unsigned char)c;
			p[3] = 255;
		}
}

__attribute__((constructor)) static void init(void)
{
	int i;
	for (i = NGAMES - 1; i >= 0; i--) {
		G = &games[i];
		G->d = &defs[i];
		reset(1);
	}
}
