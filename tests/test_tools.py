# Settings and password, custom lists, tags and dates, and the template editor.
import html
import os
import re
import sqlite3
import time
from conftest import alert


def textarea(page):
    return html.unescape(re.search(r"<textarea[^>]*>(.*?)</textarea>", page, re.S).group(1))


def test_tags_and_dates(site):
    s = site.admin()
    site.category(s, "新闻")
    r = site.postback(s, "/gblog/Gwtags.aspx", {"addtages": "甲,乙，丙", "adddates": ""})
    assert alert(r.text) == "标签保存成功!"
    assert site.file("gblog/plugin/tags.html").count('onclick="checktag(this)"') == 3
    assert '<a href="/search.aspx?tag=%e4%b8%99" target=\'_blank\'>丙</a>' in site.file("gblog/plugin/tags2.html")
    assert "checktag(this)\">乙</a>" in site.get(s, "/gblog/Gmadd.aspx").text
    r = site.postback(s, "/gblog/Gwtags.aspx", {"addtages": "甲,乙，丙", "adddates": "2026-12，2026-11"}, "Button2")
    assert alert(r.text) == "归档日期保存成功!"
    assert site.file("gblog/plugin/dates2.html").count("/search.aspx?date=") == 2 and site.exists("gblog/plugin/logs.html")
    assert "甲,乙，丙" in site.get(s, "/gblog/Gwtags.aspx").text
    site.article(s, 1, "带标签", tags="甲")
    front = site.file("index.html")
    assert "/search.aspx?tag=%e7%94%b2" in front and "/search.aspx?date=2026-11" in front


def diyin(site, s, **fields):
    data = {"pluginLabel": "最新", "TempletPath": "/templets/lists.html", "classid": "0", "StarNodes": "0",
            "EndNodes": "5", "WritePath": "plugin/new.html", "Tnumber": "0", "Cnumber": "0"}
    data.update(fields)
    return alert(site.postback(s, "/gblog/Gdiyins.aspx", data).text)


def test_custom_lists(site):
    s = site.admin()
    assert diyin(site, s) == "添加成功!"
    assert diyin(site, s, pluginLabel="新闻", classid="1", WritePath="plugin/news.html") == "添加成功!"
    page = site.get(s, "/gblog/Gdiyins.aspx").text
    assert "a=editdiyin&diyinid=2" in page and "value='$新闻$2$'" in page
    assert "<pluginLabel>$最新$1$</pluginLabel>" in site.file("gblog/plugin/plugin.xml")
    r = site.post(s, "/gblog/Gconfigin.ashx?a=editdiyin&diyinid=1",
                  {"TempletPath": "/templets/lists.html", "classid": "0", "StarNodes": "0", "EndNodes": "5",
                   "WritePath": "plugin/new.html", "Tnumber": "2", "Cnumber": "0"})
    assert alert(r.text) == "修改成功!" and "<Tnumber>2</Tnumber>" in site.file("gblog/plugin/diyin.xml")
    assert alert(site.get(s, "/gblog/Gconfigin.ashx?a=deldiyin&diyinid=2").text) == "删除成功!"
    assert "$新闻$2$" not in site.file("gblog/plugin/plugin.xml")
    index = site.file("templets/index.html").replace('<div class="tags">', '<div class="new">$最新$1$</div><div class="tags">')
    site.postback(s, "/gblog/Gtempletedit.aspx?templet=index.html", {"addTemplets": index})
    site.article(s, 1, "列表里的文章")
    assert ">列表...</a>" in site.file("gblog/plugin/new.html")
    assert '<div class="new"><li><a href="/html/1/view_2.html"' in site.file("index.html")


def test_custom_list_refusals(site):
    s = site.admin()
    assert diyin(site, s, TempletPath="") == "自定义模板路径不能为空!"
    assert diyin(site, s, TempletPath="/templets/none.html") == "自定义模板不存在!"
    assert diyin(site, s, classid="") == "分类ID不能为空!"
    assert diyin(site, s, WritePath="") == "调用文件路径不能为空!"
    assert diyin(site, s, EndNodes="five") == "参数非数字!"
    assert site.file("gblog/plugin/diyin.xml").count("<diyin>") == 1


def test_generation_stops_at_a_bad_row(site):
    s = site.admin()
    db = sqlite3.connect(os.path.join(site.root, "App_Data/gblog.db"))
    date = db.execute("select pubDate from gblogdata where ID=1").fetchone()[0]
    db.execute("update gblogdata set pubDate='2026' where ID=1")
    db.commit()
    try:
        for path in ["/gblog/Gmindexlist.ashx?page=1&classs=1", "/gblog/Gmpagelist.ashx?page=1&pageend=1&classs=1&all=y"]:
            r = site.get(s, path, allow_redirects=False)
            assert r.status_code == 200 and "startIndex" in r.text
    finally:
        db.execute("update gblogdata set pubDate=? where ID=1", (date,))
        db.commit()
        db.close()


def test_template_editor(site):
    s = site.admin()
    listing = site.get(s, "/gblog/Gtempletedit.aspx").text
    assert all("?templet=%s.html" % t in listing for t in ["index", "list", "view", "lists", "gbooklist"])
    page = site.get(s, "/gblog/Gtempletedit.aspx?templet=lists.html").text
    assert "$文章列表%标题URL$" in textarea(page)
    r = site.postback(s, "/gblog/Gtempletedit.aspx?templet=lists.html", {"addTemplets": "<li>[$文章列表%标题$]</li>"})
    assert alert(r.text) == "操作成功!" and site.file("templets/lists.html") == "<li>[$文章列表%标题$]</li>"
    r = site.postback(s, "/gblog/Gtempletedit.aspx?templet=../web.config", {"addTemplets": "x"})
    assert alert(r.text) == "没有此模板!" and "<appSettings>" in site.file("web.config")


def wait_for_restart(site):
    time.sleep(2)
    for _ in range(60):
        if site.get(site.browser(), "/ValidateCode.ashx").status_code == 200:
            return
        time.sleep(0.5)


def test_settings_and_password(site):
    s = site.admin()
    page = site.get(s, "/gblog/Gconfig.aspx").text
    assert 'value="/App_Data/gblog.db"' in page and 'value="Gblog"' in page
    r = site.postback(s, "/gblog/Gconfig.aspx", {"TextTitle": "新的站名"})
    assert alert(r.text) == "OK,信息已保存!" and 'key="SiteTitle" value="新的站名"' in site.file("web.config")
    wait_for_restart(site)
    assert site.get(s, "/gblog/Gconfig.aspx").url.endswith("/gblog/Glogin.aspx")
    s = site.admin()
    site.article(s, 1, "改名之后")
    assert "<title>改名之后 - 新的站名</title>" in site.file("html/1/view_3.html")
    r = site.postback(s, "/gblog/Gconfig.aspx", {"GconfigText": "newsecret"}, "Button2")
    assert alert(r.text) == "OK,密码已更新!"
    wait_for_restart(site)
    assert site.get(s, "/gblog/Gconfig.aspx").url.endswith("/gblog/Glogin.aspx")
    assert alert(site.login(site.browser()).text) == "密码错误!"
    assert site.login(site.browser(), password="newsecret").url.endswith("/gblog/Default.aspx")
