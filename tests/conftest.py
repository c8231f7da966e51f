# Starts the site as start.sh does, from a fresh copy of src/ and a fresh database, on free
# ports of 127.0.0.1, and drives it over HTTP as a browser would.
import os, re, shutil, signal, socket, subprocess, time
import pytest, requests

HERE = os.path.dirname(os.path.abspath(__file__))
REPO = os.path.dirname(HERE)
USER, PASSWORD = "admin", "admin888"


def free_port():
    with socket.socket() as s:
        s.bind(("127.0.0.1", 0))
        return s.getsockname()[1]


class Site:
    def __init__(self, tmp):
        self.root = os.path.join(tmp, "src")
        shutil.copytree(os.path.join(REPO, "src"), self.root, ignore=shutil.ignore_patterns("obj", "*.db"))
        shutil.copy(os.path.join(HERE, "captcha.aspx"), self.root)
        port = free_port()
        self.url = "http://127.0.0.1:%d" % port
        self.proc = subprocess.Popen(["bash", os.path.join(REPO, "start.sh"), self.root, str(port), str(free_port())],
                                     stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL, start_new_session=True)
        for _ in range(120):
            try:
                if requests.get(self.url + "/ValidateCode.ashx", timeout=30).status_code == 200:
                    return
            except requests.RequestException:
                pass
            time.sleep(0.5)
        raise RuntimeError("site did not start")

    def stop(self):
        os.killpg(self.proc.pid, signal.SIGTERM)
        self.proc.wait(timeout=30)

    def file(self, path):
        with open(os.path.join(self.root, path), encoding="utf-8-sig") as f:
            return f.read()

    def browser(self, referer=True):
        """A new client; like a browser on the site's pages, it sends the site as referer."""
        s = requests.Session()
        if referer:
            s.headers["Referer"] = self.url + "/"
        return s

    def get(self, s, path, **kw):
        r = s.get(self.url + path, **kw)
        r.encoding = "utf-8"
        return r

    def post(self, s, path, data, **kw):
        r = s.post(self.url + path, data=data, **kw)
        r.encoding = "utf-8"
        return r

    def captcha(self, s):
        """Loads the image, then reads the code it shows, as a reader of the image does."""
        self.get(s, "/ValidateCode.ashx")
        return self.get(s, "/captcha.aspx").text.strip()

    def postback(self, s, path, fields, button="Button1"):
        """Loads a page, then posts its form back with its hidden fields, the given fields and the button."""
        page = self.get(s, path).text
        data = dict(re.findall(r'<input type="hidden" name="(__\w+)" id="\w+" value="([^"]*)"', page))
        data.update(fields)
        data[button] = "x"
        return self.post(s, path, data)

    def login(self, s, user=USER, password=PASSWORD, code=None):
        real = self.captcha(s)
        return self.postback(s, "/gblog/Glogin.aspx", {"SiteUser": user, "Password": password,
                                                      "CheckCode": real if code is None else code})

    def admin(self):
        s = self.browser()
        assert "GBlog v2" in self.login(s).text
        return s

    def category(self, s, name):
        return self.postback(s, "/gblog/Gmclass.aspx", {"addclassname": name})

    def article(self, s, classid, title, **fields):
        fields.update(classs=str(classid), title=title)
        return self.postback(s, "/gblog/Gmadd.aspx", fields)

    def exists(self, path):
        return os.path.exists(os.path.join(self.root, path))


@pytest.fixture(scope="module")
def site(tmp_path_factory):
    site = Site(str(tmp_path_factory.mktemp("site")))
    yield site
    site.stop()


def alert(text):
    m = re.search(r"alert\('([^']*)'\)", text)
    return m.group(1) if m else None
