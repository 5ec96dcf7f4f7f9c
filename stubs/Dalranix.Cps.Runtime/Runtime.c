/*
 * Stand-in for the native runtime Dalranix.Cps.Runtime.dll, whose licence part talks to a
 * smartcard reader. Here there is no reader and no card: the runtime keeps the message texts the
 * program registers, starts, and always reports that no valid card was found. No licence bits are
 * ever set and no card check passes.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <wchar.h>

#define MAX_MESSAGES 64

/* Return codes of Startup, as the callers handle them: 0 success, 1 or 9 no valid card. */
#define SC_NO_VALID_CARD 1

struct message
{
    uint32_t id;
    uint16_t *text; /* UTF-16 as sent by the caller (LPWStr) */
};

static struct message messages[MAX_MESSAGES];
static int messageCount;

static size_t utf16_length(const uint16_t *text)
{
    size_t n = 0;
    while (text[n] != 0)
        n++;
    return n;
}

/* Keeps (or replaces) the text for one message id; the runtime shows these in its own messages. */
int AddPhxMessageText(uint32_t msgId, const uint16_t *msgText)
{
    if (msgText == NULL)
        return 0;

    size_t size = (utf16_length(msgText) + 1) * sizeof(uint16_t);
    uint16_t *copy = malloc(size);
    if (copy == NULL)
        return 0;
    memcpy(copy, msgText, size);

    for (int i = 0; i < messageCount; i++)
    {
        if (messages[i].id == msgId)
        {
            free(messages[i].text);
            messages[i].text = copy;
            return 1;
        }
    }

    if (messageCount == MAX_MESSAGES)
    {
        free(copy);
        return 0;
    }

    messages[messageCount].id = msgId;
    messages[messageCount].text = copy;
    messageCount++;
    return 1;
}

/* No card reader here: no licence bits, and the answer is always "no valid card". */
int Startup(int32_t *activeLicenceBits)
{
    if (activeLicenceBits != NULL)
        *activeLicenceBits = 0;
    return SC_NO_VALID_CARD;
}

/* Drops the registered texts. */
int Shutdown(void)
{
    for (int i = 0; i < messageCount; i++)
        free(messages[i].text);
    messageCount = 0;
    return 1;
}

/* There is no card to answer. */
int ChkCard(void)
{
    return 0;
}

/* The id of the inserted smartcard; there is none (0, which the windows show as "-"). */
int32_t GetScId(void)
{
    return 0;
}

/* No card, so no licence data: every output is cleared and the call fails. */
int GetCpsEvpData(int32_t evpId, int32_t *evpType, int64_t *validityDate, int16_t *connectionLimit,
                  int32_t *availableCount, int32_t *usedCount, uint8_t *enabledLicenses, int32_t *state)
{
    (void)evpId;
    *evpType = 0;
    *validityDate = 0;
    *connectionLimit = 0;
    *availableCount = 0;
    *usedCount = 0;
    *enabledLicenses = 0;
    *state = 0;
    return 0;
}

/* The knit program builder (SinJacWkt) belongs to the licensed runtime; there is neither builder
 * nor licence here, so preparing it is refused and a run fails. */
int UpdateSinJacWkt(const uint16_t *buildSintralAppFileName, const uint16_t *appPath, const uint16_t *outputPath,
                    int isAutoTest)
{
    (void)buildSintralAppFileName;
    (void)appPath;
    (void)outputPath;
    (void)isAutoTest;
    return 0;
}

int RunCreateSinJacWkt(void)
{
    return 0;
}

/* The product's licence entry on the card (the autocreate entry is 2; the product's own is 1). */
int32_t GetDefinedCpsEvpId(void)
{
    return 1;
}

/* No card, so no working time. */
int GetAvailableWorkingTime(int32_t *seconds)
{
    *seconds = 0;
    return 0;
}

/* No card, so no request code for the licence server's time stamp: an empty text. */
int32_t GetHttpCertTimestampRequestCode(uint16_t *code, int32_t capacity)
{
    if (capacity > 0)
        code[0] = 0;
    return 0;
}

int32_t GetCertTimeRequestCode(uint16_t *code, int32_t capacity)
{
    if (capacity > 0)
        code[0] = 0;
    return 0;
}

/* No card takes a time stamp answer: refused, no licence bits. */
int ChkTimeStampResponseFromCertHttpServer(const uint16_t *response, int32_t *activeLicenceBits, int32_t *passedDays,
                                           int isSavedResponse, int isCheckOnly)
{
    (void)response;
    (void)isSavedResponse;
    (void)isCheckOnly;
    *activeLicenceBits = 0;
    *passedDays = 0;
    return 0;
}

/* The smartcard message loop: there is no card to send messages, so nothing to start or stop. */
void SN0(void)
{
}

void SN1(void)
{
}
