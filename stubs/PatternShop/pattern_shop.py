#!/usr/bin/python3
"""Stand-in for the pattern shop's administration API (the web shop UploadToPatternShop uploads to).

Written from the requests PatternShop (047_PhxComponents/src/Business/PatternShop.cs) sends and
the answers it reads; it serves only those, under --base-path (/api):
- POST /oauth/token, a password grant for client "administration": the --user and --password
  pair gives {"access_token": ...}, valid for ten minutes; any other pair is answered with status
  "400" in an errors list. Every other call must carry "Authorization: Bearer <token>", else it is
  refused with status 401;
- GET /_info/version: {"version": --version};
- GET /tax, /currency, /media-folder, /property-group, /property-group-option: the shop's taxes,
  currencies, media folders and property groups with their options (the data below), and
  GET /product: the products created, each as a JSON:API list {"data": [{"id", "type",
  "attributes": {...}}]};
- POST /media {"id", "mediaFolderId"}: a media record (no file yet);
- POST /_action/media/{id}/upload?extension=..&fileName=..: the request body is the file; it is
  kept as <fileName>.<extension> in --media (a name another media record holds is refused);
- POST /product {"name", "productNumber", "description", "stock", "taxId", "price": [{"currencyId",
  "gross", "net", "linked"}], "media": [{"mediaId", "id", "position"}], "properties": [{"groupId",
  "name"}], "downloads": [{"mediaId"}]}: a new product; its product number must be new, and the
  tax, currencies, media records and property options it names must exist;
- PATCH /product/{id} {"description"} or {"media": [...]} or {"downloads": [...]}: sets the
  description, adds product images or downloads.
A write is answered with 204 and no body; a refused one with its status and
{"errors": [{"status", "title", "detail"}]}. The state lives as long as the process.

    /usr/bin/python3 stubs/PatternShop/pattern_shop.py --address 127.0.0.1 --port 8480 \
        --user shopadmin --password shopadmin --media /tmp/shop/media
"""

import argparse
import json
import logging
import os
import re
import secrets
import sys
import time
import uuid
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

TOKEN_LIFETIME = 600
LIVE_VERSION_ID = "0fa91ce3e96a4bc2be4bd9ce752c3425"
ID = re.compile("^[0-9a-f]{32}$")


def new_id():
    return uuid.uuid4().hex


def entities(names):
    """A record with a new id for each name."""
    return [{"id": new_id(), "name": name} for name in names]


class Refused(Exception):
    def __init__(self, status, detail):
        super().__init__(detail)
        self.status = status
        self.detail = detail


class Shop:
    """The shop's data and the work of each call."""

    def __init__(self, args):
        self.args = args
        self.tokens = {}
        self.taxes = [dict(tax, taxRate=rate) for tax, rate in
                      zip(entities(["Reduced rate", "Standard rate", "Tax free"]), [7.0, 19.0, 0.0])]
        self.currencies = [dict(currency, isoCode=iso, factor=factor) for currency, iso, factor in
                           zip(entities(["US-Dollar", "Euro", "Pound"]), ["USD", "EUR", "GBP"], [1.08, 1.0, 0.86])]
        self.media_folders = entities(["Category Media", "Product Media", "Product downloads"])
        self.property_groups = entities(["Gauge", "Pattern type"])
        self.property_options = [dict(option, groupId=group["id"]) for group, names in
                                 zip(self.property_groups, [["E7", "E12", "E14"], ["Jacquard", "Intarsia", "Structure"]])
                                 for option in entities(names)]
        self.media = {}
        self.products = []

    # --- login ---

    def login(self, body):
        if body.get("grant_type") != "password" or body.get("client_id") != "administration":
            raise Refused(400, "The authorization grant type is not supported.")
        if body.get("username") != self.args.user or body.get("password") != self.args.password:
            raise Refused(400, "The user credentials were incorrect.")
        token = secrets.token_urlsafe(32)
        self.tokens[token] = time.monotonic() + TOKEN_LIFETIME
        return {"token_type": "Bearer", "expires_in": TOKEN_LIFETIME, "access_token": token}

    def check_token(self, authorization):
        token = authorization[len("Bearer "):] if authorization.startswith("Bearer ") else ""
        if self.tokens.get(token, 0) < time.monotonic():
            raise Refused(401, "The resource owner or authorization server denied the request.")

    # --- reading ---

    def listing(self, kind):
        records = {"tax": self.taxes, "currency": self.currencies, "media-folder": self.media_folders,
                   "property-group": self.property_groups, "property-group-option": self.property_options,
                   "product": self.products}[kind]
        return {"data": [{"id": record["id"], "type": kind.replace("-", "_"),
                          "attributes": dict({k: v for k, v in record.items() if k != "id"},
                                             _uniqueIdentifier=record["id"])}
                         for record in records],
                "meta": {"total": len(records)}}

    # --- media ---

    def create_media(self, body):
        media_id = body.get("id") or new_id()
        if not ID.match(media_id) or media_id in self.media:
            raise Refused(400, "The media id %r is no new id." % media_id)
        folder = body.get("mediaFolderId")
        if folder and not any(f["id"] == folder for f in self.media_folders):
            raise Refused(400, "The media folder %r does not exist." % folder)
        self.media[media_id] = {"id": media_id, "mediaFolderId": folder, "fileName": None,
                                "fileExtension": None, "mimeType": None, "fileSize": 0}

    def upload(self, media_id, query, content_type, data):
        record = self.media.get(media_id)
        if record is None:
            raise Refused(404, "The media %r does not exist." % media_id)
        name = query.get("fileName", [""])[0]
        extension = query.get("extension", [""])[0]
        if not name or not extension or "/" in name + extension:
            raise Refused(400, "A file name and an extension are needed.")
        if any(m["id"] != media_id and (m["fileName"], m["fileExtension"]) == (name, extension)
               for m in self.media.values()):
            raise Refused(400, "A file with the name \"%s.%s\" already exists." % (name, extension))
        with open(os.path.join(self.args.media, name + "." + extension), "wb") as file:
            file.write(data)
        record.update(fileName=name, fileExtension=extension, mimeType=content_type, fileSize=len(data))

    # --- products ---

    def media_ids(self, items, key):
        if not isinstance(items, list):
            raise Refused(400, "%s must be a list." % key)
        for item in items:
            if not isinstance(item, dict) or item.get("mediaId") not in self.media:
                raise Refused(400, "%s names a media that does not exist: %r." % (key, item))
        return items

    def product_fields(self, body, product):
        """The fields of body checked and as the product keeps them; lists are added to."""
        fields = {}
        for key, value in body.items():
            if key in ("name", "productNumber", "description"):
                if not isinstance(value, str) or (key != "description" and not value):
                    raise Refused(400, "%s must be a text." % key)
                if key == "productNumber" and any(p["productNumber"] == value for p in self.products
                                                  if p is not product):
                    raise Refused(400, "Product with number \"%s\" already exists." % value)
                fields[key] = value
            elif key == "stock":
                if not isinstance(value, int):
                    raise Refused(400, "stock must be a whole number.")
                fields[key] = value
            elif key == "taxId":
                if not any(t["id"] == value for t in self.taxes):
                    raise Refused(400, "The tax %r does not exist." % value)
                fields[key] = value
            elif key == "price":
                if not isinstance(value, list) or not value or not all(
                        isinstance(p, dict) and any(c["id"] == p.get("currencyId") for c in self.currencies)
                        and all(isinstance(p.get(v), (int, float)) for v in ("gross", "net")) for p in value):
                    raise Refused(400, "price must list a gross and net price in a known currency.")
                fields[key] = value
            elif key == "media":
                images = []
                for item in self.media_ids(value, key):
                    if "productId" in item and item["productId"] != (product["id"] if product else None):
                        raise Refused(400, "The product image %r belongs to another product." % item)
                    images.append({"id": item.get("id") or new_id(), "mediaId": item["mediaId"],
                                   "position": item.get("position", 0)})
                fields[key] = (product["media"] if product else []) + images
            elif key == "downloads":
                downloads = [{"id": new_id(), "mediaId": item["mediaId"]} for item in self.media_ids(value, key)]
                fields[key] = (product["downloads"] if product else []) + downloads
            elif key == "properties":
                if not isinstance(value, list):
                    raise Refused(400, "properties must be a list.")
                option_ids = []
                for item in value:
                    option = next((o for o in self.property_options if isinstance(item, dict)
                                   and o["groupId"] == item.get("groupId") and o["name"] == item.get("name")), None)
                    if option is None:
                        raise Refused(400, "No property option %r." % item)
                    option_ids.append(option["id"])
                fields["propertyIds"] = option_ids
            else:
                raise Refused(400, "The product has no field %r." % key)
        return fields

    def create_product(self, body):
        missing = [k for k in ("name", "productNumber", "taxId", "price", "stock") if k not in body]
        if missing:
            raise Refused(400, "A product needs %s." % ", ".join(missing))
        product = {"id": new_id(), "versionId": LIVE_VERSION_ID, "description": "",
                   "media": [], "downloads": [], "propertyIds": []}
        product.update(self.product_fields(body, None))
        self.products.append(product)
        return product["id"]

    def update_product(self, product_id, body):
        product = next((p for p in self.products if p["id"] == product_id), None)
        if product is None:
            raise Refused(404, "The product %r does not exist." % product_id)
        product.update(self.product_fields(body, product))


class Handler(BaseHTTPRequestHandler):
    shop = None

    def do_GET(self):
        self.serve("GET")

    def do_POST(self):
        self.serve("POST")

    def do_PATCH(self):
        self.serve("PATCH")

    def serve(self, method):
        url = urlsplit(self.path)
        path = url.path
        data = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            base = self.shop.args.base_path.rstrip("/")
            if not path.startswith(base + "/"):
                raise Refused(404, "No route %s." % path)
            path = path[len(base):]
            if (method, path) == ("POST", "/oauth/token"):
                return self.answer(200, self.shop.login(self.json(data)))
            self.shop.check_token(self.headers.get("Authorization", ""))
            kinds = ("/tax", "/currency", "/media-folder", "/property-group", "/property-group-option", "/product")
            if method == "GET" and path == "/_info/version":
                return self.answer(200, {"version": self.shop.args.version})
            if method == "GET" and path in kinds:
                return self.answer(200, self.shop.listing(path[1:]))
            if (method, path) == ("POST", "/media"):
                self.shop.create_media(self.json(data))
                return self.answer(204)
            upload = re.fullmatch("/_action/media/([^/]+)/upload", path)
            if method == "POST" and upload:
                self.shop.upload(upload.group(1), parse_qs(url.query), self.headers.get("Content-Type"), data)
                return self.answer(204)
            if (method, path) == ("POST", "/product"):
                product_id = self.shop.create_product(self.json(data))
                return self.answer(204, location=self.shop.args.base_path.rstrip("/") + "/product/" + product_id)
            product = re.fullmatch("/product/([^/]+)", path)
            if method == "PATCH" and product:
                self.shop.update_product(product.group(1), self.json(data))
                return self.answer(204)
            raise Refused(404 if method == "GET" else 405, "No route %s %s." % (method, path))
        except Refused as refused:
            titles = {400: "Bad Request", 401: "Unauthorized", 404: "Not Found", 405: "Method Not Allowed"}
            self.answer(refused.status, {"errors": [{"status": str(refused.status),
                                                     "title": titles[refused.status],
                                                     "detail": refused.detail}]})

    @staticmethod
    def json(data):
        try:
            body = json.loads(data.decode("utf-8"))
        except (UnicodeDecodeError, ValueError) as error:
            raise Refused(400, "The body is no JSON: %s" % error)
        if not isinstance(body, dict):
            raise Refused(400, "The body is no JSON object.")
        return body

    def answer(self, status, body=None, location=None):
        self.send_response(status)
        if location:
            self.send_header("Location", location)
        if body is not None:
            text = json.dumps(body, separators=(",", ":")).encode("utf-8")
            self.send_header("Content-Type", "application/vnd.api+json" if "data" in body else "application/json")
            self.send_header("Content-Length", str(len(text)))
            self.end_headers()
            self.wfile.write(text)
        else:
            self.end_headers()

    def log_message(self, format, *args):
        logging.info(format, *args)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--address", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=8480)
    parser.add_argument("--base-path", default="/api", help="path of the API (PatternShop.BaseUri ends in it)")
    parser.add_argument("--user", required=True, help="the administration user")
    parser.add_argument("--password", required=True, help="the administration user's password")
    parser.add_argument("--media", required=True, help="folder for the uploaded files")
    parser.add_argument("--version", default="6.5.8.7", help="shop version it reports")
    args = parser.parse_args()
    logging.basicConfig(level=logging.INFO, format="pattern-shop: %(message)s", stream=sys.stderr)

    os.makedirs(args.media, exist_ok=True)
    handler = type("ShopHandler", (Handler,), {"shop": Shop(args)})
    server = HTTPServer((args.address, args.port), handler)
    logging.info("listening on http://%s:%d%s", args.address, args.port, args.base_path)
    print("ready", flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
